// Stand-in for Unity's Physics2D: a 3D ray meets the enabled 2D colliders of active objects where it crosses their
// depth; hits are sorted nearest first.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics2D
    {
        public static RaycastHit2D GetRayIntersection(Ray ray) { return Hits(ray).FirstOrDefault(); }

        public static int GetRayIntersectionNonAlloc(Ray ray, RaycastHit2D[] results)
        {
            int count = 0;
            foreach (RaycastHit2D hit in Hits(ray))
            {
                if (count == results.Length) break;
                results[count++] = hit;
            }
            return count;
        }

        static IEnumerable<RaycastHit2D> Hits(Ray ray)
        {
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Engine.AllObjects().OfType<Collider2D>())
            {
                if (!c.isActiveAndEnabled || (Physics.DefaultRaycastLayers & (1 << c.gameObject.layer)) == 0 || Mathf.Abs(ray.direction.z) < 1e-8f) continue;
                Bounds b = c.bounds;
                float distance = (b.center.z - ray.origin.z) / ray.direction.z;
                Vector3 p = ray.GetPoint(distance);
                if (distance < 0f || Mathf.Abs(p.x - b.center.x) > b.extents.x || Mathf.Abs(p.y - b.center.y) > b.extents.y) continue;
                hits.Add(new RaycastHit2D { point = p, distance = distance, collider = c });
            }
            return hits.OrderBy(h => h.distance);
        }
    }
}
