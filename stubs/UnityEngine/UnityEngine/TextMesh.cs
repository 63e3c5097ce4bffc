// Stand-in for Unity's TextMesh: 3-D text shown by the object's MeshRenderer. It keeps its settings; its text
// takes, per line unit of characterSize * fontSize / 10, half a unit a character and lineSpacing units a line, placed
// around the object by its anchor. No glyphs are drawn.
using System.Linq;

namespace UnityEngine
{
    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public float characterSize { get; set; } = 1f;
        public float lineSpacing { get; set; } = 1f;
        public float offsetZ { get; set; }
        public float tabSize { get; set; } = 4f;
        public bool richText { get; set; } = true;
        public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
        public TextAlignment alignment { get; set; } = TextAlignment.Left;
        public Color color { get; set; } = Color.white;

        internal Bounds LocalBounds()
        {
            if (string.IsNullOrEmpty(text)) return new Bounds(Vector3.zero, Vector3.zero);
            string[] lines = text.Split('\n');
            float unit = characterSize * (fontSize > 0 ? fontSize : 13) / 10f;
            float width = lines.Max(l => l.Length) * unit * 0.5f, height = lines.Length * unit * lineSpacing;
            int column = (int)anchor % 3, row = (int)anchor / 3;
            return new Bounds(new Vector3((1 - column) * width * 0.5f, (row - 1) * height * 0.5f, offsetZ), new Vector3(width, height, 0f));
        }
    }
}
