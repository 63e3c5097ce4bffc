// Stand-in for Unity's HorizontalWrapMode: text wraps at its rectangle's width or runs past it.
namespace UnityEngine
{
    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1
    }
}
