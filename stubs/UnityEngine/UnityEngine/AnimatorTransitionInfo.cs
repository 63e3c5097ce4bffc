// Stand-in for Unity's AnimatorTransitionInfo: how far an Animator layer's transition between two states went.
namespace UnityEngine
{
    public struct AnimatorTransitionInfo
    {
        public float normalizedTime { get; internal set; }
    }
}
