// Stand-in for Unity's AnimatorStateInfo: the state an Animator layer is in and how far it played.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int shortNameHash, float normalizedTime)
        {
            this.shortNameHash = shortNameHash;
            this.normalizedTime = normalizedTime;
        }

        public int shortNameHash { get; }
        /// <summary>The stand-in's states are all on layer 0 and known by their names alone: the short name's hash.</summary>
        public int fullPathHash { get { return shortNameHash; } }
        public float normalizedTime { get; }
    }
}
