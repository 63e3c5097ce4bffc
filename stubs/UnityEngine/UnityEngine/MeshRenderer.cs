// Stand-in for Unity's MeshRenderer: shows a unit cube (the stand-in's placeholder mesh); nothing is drawn.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.one); }
    }
}
