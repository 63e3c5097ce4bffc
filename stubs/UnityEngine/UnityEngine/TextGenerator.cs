// Stand-in for Unity's TextGenerator: lays text out without font data, every character half its font size wide and
// every line fontSize * lineSpacing high, wrapping at word breaks when the settings ask for it.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    /// <summary>
    /// Each line keeps only its height, unlike Unity's, which also gives its first character index
    /// and top. Rich-text tags are removed by a plain pattern, and Populate always reports success.
    /// </summary>
    public sealed class TextGenerator
    {
        UILineInfo[] lines = new UILineInfo[0];

        /// <summary>The rectangle the text laid out by the last Populate covers.</summary>
        public Rect rectExtents { get; private set; }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            List<string> laidOut = Lines(str, settings);
            float lineHeight = settings.fontSize * settings.lineSpacing;
            lines = new UILineInfo[laidOut.Count];
            for (int i = 0; i < lines.Length; i++) lines[i] = new UILineInfo { height = lineHeight };
            rectExtents = new Rect(0f, 0f, GetPreferredWidth(str, settings), laidOut.Count * lineHeight);
            return true;
        }

        public UILineInfo[] GetLinesArray() { return (UILineInfo[])lines.Clone(); }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            float width = 0f;
            foreach (string line in Lines(str, settings)) width = Mathf.Max(width, line.Length * Advance(settings));
            return width;
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            return Lines(str, settings).Count * settings.fontSize * settings.lineSpacing;
        }

        static float Advance(TextGenerationSettings settings) { return settings.fontSize * 0.5f; }

        static List<string> Lines(string str, TextGenerationSettings settings)
        {
            string text = settings.richText ? Regex.Replace(str ?? "", "<[^<>]+>", "") : str ?? "";
            var lines = new List<string>();
            int perLine = settings.horizontalOverflow == HorizontalWrapMode.Wrap && settings.generationExtents.x > 0f
                ? Mathf.Max(1, (int)(settings.generationExtents.x / Advance(settings))) : int.MaxValue;
            foreach (string paragraph in text.Split('\n'))
            {
                string line = "";
                foreach (string word in paragraph.Split(' '))
                {
                    string next = line.Length == 0 ? word : line + " " + word;
                    if (next.Length > perLine && line.Length > 0) { lines.Add(line); next = word; }
                    line = next;
                }
                lines.Add(line);
            }
            return lines;
        }
    }
}
