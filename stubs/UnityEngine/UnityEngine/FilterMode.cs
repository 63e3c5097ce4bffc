// Stand-in for Unity's FilterMode: how a texture is sampled when drawn; nothing is drawn here.
namespace UnityEngine
{
    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear,
    }
}
