// Stand-in for Unity's Plane: a plane by its normal and its signed distance from the origin.
namespace UnityEngine
{
    public struct Plane
    {
        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }

        public Vector3 normal { get; set; }
        public float distance { get; set; }

        /// <summary>True when the ray hits the plane in front of its origin; enter is the distance along the ray.</summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float facing = Vector3.Dot(ray.direction, normal);
            float along = -Vector3.Dot(ray.origin, normal) - distance;
            if (Mathf.Abs(facing) < 1e-6f)
            {
                enter = 0f;
                return false;
            }
            enter = along / facing;
            return enter > 0f;
        }
    }
}
