// Stand-in for Unity's LineAlignment: which way a line faces.
namespace UnityEngine
{
    public enum LineAlignment
    {
        View = 0,
        Local = 1
    }
}
