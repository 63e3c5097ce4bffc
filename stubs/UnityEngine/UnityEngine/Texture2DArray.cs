// Stand-in for Unity's Texture2DArray: a texture asset's size; nothing is drawn.
namespace UnityEngine
{
    public class Texture2DArray : Texture { }
}
