// Stand-in for Unity's UILineInfo: one line of text laid out by a TextGenerator.
namespace UnityEngine
{
    public struct UILineInfo
    {
        public float height;
    }
}
