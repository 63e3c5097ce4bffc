// Stand-in for Unity's CapsuleCollider2D: its offset, size and direction are kept; rays test only its object's position.
namespace UnityEngine
{
    public enum CapsuleDirection2D { Vertical, Horizontal }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 offset { get; set; } = Vector2.zero;
        public Vector2 size { get; set; } = new Vector2(0.5f, 1f);
        public CapsuleDirection2D direction { get; set; } = CapsuleDirection2D.Vertical;
    }
}
