// Stand-in for Unity's AnimatorCullingMode: what an Animator skips while it is not seen.
namespace UnityEngine
{
    public enum AnimatorCullingMode
    {
        AlwaysAnimate,
        CullUpdateTransforms,
        CullCompletely
    }
}
