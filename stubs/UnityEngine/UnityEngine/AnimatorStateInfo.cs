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
        public float normalizedTime { get; }
    }
}
