// Stand-in for Unity's RenderTexture: a texture that rendering would draw into; nothing is drawn.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
    }
}
