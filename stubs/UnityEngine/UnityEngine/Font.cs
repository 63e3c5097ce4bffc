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

        /// <summary>The glyphs of the font's texture; setting it (to null) drops them to be rebuilt.</summary>
        public CharacterInfo[] characterInfo { get; set; } = new CharacterInfo[0];

        /// <summary>There is no glyph texture to fill.</summary>
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }

        /// <summary>Every character is half the size wide, as the stand-in TextGenerator lays it out.</summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            info = new CharacterInfo { advance = Mathf.RoundToInt(size * 0.5f) };
            return true;
        }
    }
}
