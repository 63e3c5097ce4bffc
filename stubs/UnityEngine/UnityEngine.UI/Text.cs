// Stand-in for Unity's Text: a Graphic holding a string and its font settings; its layout sizes come from the
// stand-in TextGenerator (no glyphs are drawn).
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        string content = "";
        TextGenerator generator, layoutGenerator;

        public virtual string text { get { return content; } set { content = value ?? ""; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public bool supportRichText { get; set; } = true;
        public TextAnchor alignment { get; set; }
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }

        public TextGenerator cachedTextGenerator { get { return generator ?? (generator = new TextGenerator()); } }
        public TextGenerator cachedTextGeneratorForLayout { get { return layoutGenerator ?? (layoutGenerator = new TextGenerator()); } }

        public override Texture mainTexture { get { return font != null && font.material != null ? font.material.mainTexture : base.mainTexture; } }

        public float pixelsPerUnit
        {
            get
            {
                Canvas c = canvas;
                // Unity returns font.fontSize divided by fontSize for a font that is not dynamic;
                // this stub uses the canvas scale factor for every font.
                return c != null ? c.scaleFactor : 1f;
            }
        }

        public float minWidth { get { return 0f; } }
        public float minHeight { get { return 0f; } }
        public float flexibleWidth { get { return -1f; } }
        public float flexibleHeight { get { return -1f; } }
        public int layoutPriority { get { return 0; } }

        public float preferredWidth
        {
            get { return cachedTextGeneratorForLayout.GetPreferredWidth(content, GetGenerationSettings(Vector2.zero)) / pixelsPerUnit; }
        }

        public float preferredHeight
        {
            get { return cachedTextGeneratorForLayout.GetPreferredHeight(content, GetGenerationSettings(new Vector2(rectTransform.rect.width, 0f))) / pixelsPerUnit; }
        }

        public void CalculateLayoutInputHorizontal() { }
        public void CalculateLayoutInputVertical() { }
        /// <summary>
        /// Unity invalidates the cached generator and rebuilds the text's geometry here when the
        /// font texture changes; in this stub the call does nothing.
        /// </summary>
        public void FontTextureChanged() { }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings
            {
                font = font,
                color = color,
                fontSize = fontSize,
                lineSpacing = lineSpacing,
                richText = supportRichText,
                scaleFactor = pixelsPerUnit,
                fontStyle = fontStyle,
                textAnchor = alignment,
                resizeTextForBestFit = resizeTextForBestFit,
                resizeTextMinSize = resizeTextMinSize,
                resizeTextMaxSize = resizeTextMaxSize,
                verticalOverflow = verticalOverflow,
                horizontalOverflow = horizontalOverflow,
                generationExtents = extents,
                pivot = rectTransform.pivot
            };
        }

        public static Vector2 GetTextAnchorPivot(TextAnchor anchor)
        {
            int column = (int)anchor % 3, row = (int)anchor / 3;
            return new Vector2(column * 0.5f, 1f - row * 0.5f);
        }
    }
}
