// Stand-in for Unity's ColorBlock: the tints of a Selectable's target graphic in each of its states.
using System;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = Color.white,
                    highlightedColor = new Color(0.95f, 0.95f, 0.95f),
                    pressedColor = new Color(0.8f, 0.8f, 0.8f),
                    selectedColor = new Color(0.95f, 0.95f, 0.95f),
                    disabledColor = new Color(0.8f, 0.8f, 0.8f, 0.5f),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f
                };
            }
        }
    }
}
