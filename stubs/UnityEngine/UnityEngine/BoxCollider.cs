// Stand-in for Unity's BoxCollider: a box of size around center in the object's local space.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds() { return transform.TransformBounds(new Bounds(center, size)); }
    }
}
