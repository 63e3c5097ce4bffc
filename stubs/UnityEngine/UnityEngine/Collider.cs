// Stand-in for Unity's Collider: a shape on an object; bounds is its world-space axis-aligned box.
namespace UnityEngine
{
    public class Collider : Component
    {
        public Bounds bounds { get { return WorldBounds(); } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        /// <summary>Casts the ray against this collider alone, ignoring the others.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!Physics.IntersectBox(ray, bounds, out float distance) || distance > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(distance), distance = distance, collider = this };
            return true;
        }
    }
}
