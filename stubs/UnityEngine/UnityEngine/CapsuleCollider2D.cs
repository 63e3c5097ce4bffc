// Stand-in for Unity's CapsuleCollider2D: its offset and size are kept; rays test only its object's position.
namespace UnityEngine
{
    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 offset { get; set; } = Vector2.zero;
        public Vector2 size { get; set; } = new Vector2(0.5f, 1f);
    }
}
