// Stand-in for Unity's SpriteRenderer: keeps the sprite it shows; nothing is drawn.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
    }
}
