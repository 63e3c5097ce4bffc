// Stand-in for Unity's Physics: rays tested against the bounds of the enabled 3D colliders of active objects.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2); // all but Ignore Raycast

        public static bool Raycast(Ray ray) { return Raycast(ray, out _); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = Hits(ray, maxDistance, layerMask).FirstOrDefault();
            return hitInfo.collider != null;
        }

        public static RaycastHit[] RaycastAll(Ray ray) { return Hits(ray, Mathf.Infinity, DefaultRaycastLayers).ToArray(); }

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results)
        {
            int count = 0;
            foreach (RaycastHit hit in Hits(ray, Mathf.Infinity, DefaultRaycastLayers))
            {
                if (count == results.Length) break;
                results[count++] = hit;
            }
            return count;
        }

        /// <summary>The hits of the ray, nearest first.</summary>
        static IEnumerable<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Engine.AllObjects().OfType<Collider>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Raycast(ray, out RaycastHit hit, maxDistance)) hits.Add(hit);
            }
            // Hits are sorted nearest first. RaycastAll and RaycastNonAlloc therefore fill their
            // arrays in order of distance, an order Unity does not promise.
            return hits.OrderBy(h => h.distance);
        }

        /// <summary>Where a ray enters an axis-aligned box (or starts inside it), by the slab method.</summary>
        internal static bool IntersectBox(Ray ray, Bounds box, out float distance)
        {
            Vector3 min = box.center - box.extents, max = box.center + box.extents;
            float near = 0f, far = float.MaxValue;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = ray.origin[axis], d = ray.direction[axis];
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < min[axis] || o > max[axis]) { distance = 0f; return false; }
                    continue;
                }
                float t1 = (min[axis] - o) / d, t2 = (max[axis] - o) / d;
                if (t1 > t2) { float swap = t1; t1 = t2; t2 = swap; }
                near = Mathf.Max(near, t1);
                far = Mathf.Min(far, t2);
                if (near > far) { distance = 0f; return false; }
            }
            distance = near;
            return true;
        }
    }
}
