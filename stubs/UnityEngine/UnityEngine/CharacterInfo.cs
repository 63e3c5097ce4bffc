// Stand-in for Unity's CharacterInfo: how far a character advances the pen in a font.
namespace UnityEngine
{
    public struct CharacterInfo
    {
        public int advance;
    }
}
