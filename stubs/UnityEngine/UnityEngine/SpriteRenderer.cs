// Stand-in for Unity's SpriteRenderer: shows its sprite, sized by the sprite's rectangle and pixels per unit; nothing
// is drawn. Its colour tints the sprite.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        internal override Bounds LocalBounds()
        {
            if (sprite == null) return new Bounds(Vector3.zero, Vector3.zero);
            return new Bounds(Vector3.zero, new Vector3(sprite.rect.width / sprite.pixelsPerUnit, sprite.rect.height / sprite.pixelsPerUnit, 0f));
        }
    }
}
