// Stand-in for Unity's CircleCollider2D: a circle of radius around offset in the object's local XY plane, scaled by
// the object's larger XY scale.
namespace UnityEngine
{
    public class CircleCollider2D : Collider2D
    {
        public Vector2 offset { get; set; } = Vector2.zero;
        public float radius { get; set; } = 0.5f;

        internal override Bounds WorldBounds()
        {
            Vector3 scale = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            Vector3 c = transform.TransformPoint(offset);
            return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(r * 2f, r * 2f, 0f));
        }
    }
}
