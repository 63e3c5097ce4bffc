// Stand-in for Unity's TextureFormat: the pixel format a texture is made with; the stand-in keeps colours whatever it is.
namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
    }
}
