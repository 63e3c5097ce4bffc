// Stand-in for Unity's LineRenderer: keeps the positions of its line and its settings; nothing is drawn.
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public float widthMultiplier { get; set; } = 1f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public int numCapVertices { get; set; }
        public bool useWorldSpace { get; set; } = true;
        public LineAlignment alignment { get; set; }

        public int positionCount
        {
            get { return positions.Length; }
            set { System.Array.Resize(ref positions, value); }
        }

        public void SetPositions(Vector3[] points) { System.Array.Copy(points, positions, Mathf.Min(points.Length, positions.Length)); }
        public Vector3 GetPosition(int index) { return positions[index]; }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }
}
