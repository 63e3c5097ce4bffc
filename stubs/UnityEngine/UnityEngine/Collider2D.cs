// Stand-in for Unity's Collider2D: a flat shape in the XY plane at its object's depth; bounds is its world box.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Bounds bounds { get { return WorldBounds(); } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        public bool isTrigger { get; set; }
    }
}
