// Stand-in for Unity's ShadowCastingMode: whether a renderer casts shadows; nothing is drawn.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }
}
