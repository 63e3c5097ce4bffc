// Stand-in for Unity's MeshRenderer: shows the mesh of the object's MeshFilter, or the text of its TextMesh.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds()
        {
            TextMesh text = GetComponent<TextMesh>();
            if (text != null) return text.LocalBounds();
            Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
            return mesh != null ? mesh.bounds : base.LocalBounds();
        }
    }
}
