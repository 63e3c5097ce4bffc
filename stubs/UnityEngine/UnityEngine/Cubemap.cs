// Stand-in for Unity's Cubemap: a texture asset's size; nothing is drawn.
namespace UnityEngine
{
    public class Cubemap : Texture { }
}
