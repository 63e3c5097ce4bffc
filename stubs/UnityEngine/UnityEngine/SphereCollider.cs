// Stand-in for Unity's SphereCollider: a sphere of radius around center in the object's local space, scaled by the
// object's largest scale.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        internal override Bounds WorldBounds()
        {
            Vector3 scale = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
        }
    }
}
