// Stand-in for Unity's Texture3D: a texture asset's size; nothing is drawn.
namespace UnityEngine
{
    public class Texture3D : Texture { }
}
