// Stand-in for Unity's TextAlignment: how a TextMesh aligns its lines.
namespace UnityEngine
{
    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }
}
