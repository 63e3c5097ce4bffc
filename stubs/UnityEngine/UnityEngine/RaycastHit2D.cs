// Stand-in for Unity's RaycastHit2D: where a ray hit a 2D collider; true when something was hit.
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public float distance { get; set; }
        public Collider2D collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }
}
