// Stand-in for Unity's Font: a named font whose material holds its glyph texture; no glyphs are drawn.
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font() : this("Font") { }

        public Font(string name)
        {
            this.name = name;
            material = new Material(name);
        }

        public Material material { get; set; }
    }
}
