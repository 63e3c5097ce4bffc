// Stand-in for Unity's RawImage: a Graphic showing a texture; nothing is drawn.
namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }
}
