// Stand-in for Unity's TextureWrapMode: how a texture is sampled past its edges; nothing is drawn here.
namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat,
        Clamp,
    }
}
