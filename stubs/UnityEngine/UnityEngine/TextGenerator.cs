// Stand-in for Unity's TextGenerator: lays text out without font data, every character half its font size wide and
// every line fontSize * lineSpacing high.
namespace UnityEngine
{
    public sealed class TextGenerator
    {
        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            float width = 0f;
            foreach (string line in (str ?? "").Split('\n')) width = Mathf.Max(width, line.Length * settings.fontSize * 0.5f);
            return width;
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            return (str ?? "").Split('\n').Length * settings.fontSize * settings.lineSpacing;
        }
    }
}
