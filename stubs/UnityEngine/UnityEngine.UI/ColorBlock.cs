// Stand-in for Unity's ColorBlock: the tints of a Selectable's target graphic in each of its states.
using System;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        /// <summary>
        /// No == or != operators are defined on this struct, unlike Unity's ColorBlock, so code
        /// that compares two blocks with them won't compile against the stub.
        /// </summary>
        [FormerlySerializedAs("normalColor")] [SerializeField] private Color m_NormalColor;
        public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }
        [FormerlySerializedAs("highlightedColor")] [SerializeField] private Color m_HighlightedColor;
        public Color highlightedColor { get { return m_HighlightedColor; } set { m_HighlightedColor = value; } }
        [FormerlySerializedAs("pressedColor")] [SerializeField] private Color m_PressedColor;
        public Color pressedColor { get { return m_PressedColor; } set { m_PressedColor = value; } }
        [FormerlySerializedAs("selectedColor")] [SerializeField] private Color m_SelectedColor;
        public Color selectedColor { get { return m_SelectedColor; } set { m_SelectedColor = value; } }
        [FormerlySerializedAs("disabledColor")] [SerializeField] private Color m_DisabledColor;
        public Color disabledColor { get { return m_DisabledColor; } set { m_DisabledColor = value; } }
        [FormerlySerializedAs("colorMultiplier")] [SerializeField] private float m_ColorMultiplier;
        public float colorMultiplier { get { return m_ColorMultiplier; } set { m_ColorMultiplier = value; } }
        [FormerlySerializedAs("fadeDuration")] [SerializeField] private float m_FadeDuration;
        public float fadeDuration { get { return m_FadeDuration; } set { m_FadeDuration = value; } }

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
