// Stand-in for Unity's BoxCollider2D: a rectangle of size around offset in the object's local XY plane.
namespace UnityEngine
{
    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset { get; set; } = Vector2.zero;
        public Vector2 size { get; set; } = Vector2.one;

        internal override Bounds WorldBounds()
        {
            Vector3 a = transform.TransformPoint(offset - size * 0.5f), b = transform.TransformPoint(offset + size * 0.5f);
            Vector3 min = Vector3.Min(a, b), max = Vector3.Max(a, b);
            return new Bounds(new Vector3((min.x + max.x) * 0.5f, (min.y + max.y) * 0.5f, transform.position.z), new Vector3(max.x - min.x, max.y - min.y, 0f));
        }
    }
}
