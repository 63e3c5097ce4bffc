// Stand-in for Unity's Collider: a shape on an object; bounds is its world-space axis-aligned box.
namespace UnityEngine
{
    public class Collider : Component
    {
        public Bounds bounds { get { return WorldBounds(); } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }
    }
}
