// Stand-in for Unity's RawImage: a Graphic showing a texture; nothing is drawn.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public override Texture mainTexture { get { return texture != null ? texture : base.mainTexture; } }

        /// <summary>The part of the texture shown, in texture coordinates.</summary>
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }
}
