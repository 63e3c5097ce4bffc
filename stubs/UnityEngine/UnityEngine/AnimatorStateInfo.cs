// Stand-in for Unity's AnimatorStateInfo: which state an animator layer is in.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int shortNameHash) { this.shortNameHash = shortNameHash; }

        public int shortNameHash { get; }
    }
}
