// Stand-in for Unity's VerticalWrapMode: text is cut at its rectangle's height or runs past it.
namespace UnityEngine
{
    public enum VerticalWrapMode
    {
        Truncate = 0,
        Overflow = 1
    }
}
