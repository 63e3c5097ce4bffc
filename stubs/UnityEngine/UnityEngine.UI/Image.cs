// Stand-in for Unity's Image: a Graphic showing a sprite, with its fill settings, layout sizes from the sprite and
// an alpha hit test against the sprite's pixels.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic, ICanvasRaycastFilter
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3
        }

        public enum FillMethod
        {
            Horizontal = 0,
            Vertical = 1,
            Radial90 = 2,
            Radial180 = 3,
            Radial360 = 4
        }

        Sprite assignedOverride;
        float fill = 1f;

        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get { return assignedOverride ?? sprite; } set { assignedOverride = value; } }
        public Type type { get; set; }
        public bool preserveAspect { get; set; }
        public bool fillCenter { get; set; } = true;
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
        public bool fillClockwise { get; set; } = true;
        public int fillOrigin { get; set; }
        public float alphaHitTestMinimumThreshold { get; set; }

        public override Texture mainTexture { get { return overrideSprite != null ? overrideSprite.texture : base.mainTexture; } }
        public bool hasBorder { get { return overrideSprite != null && overrideSprite.border.sqrMagnitude > 0f; } }

        public float pixelsPerUnit
        {
            get
            {
                Canvas c = canvas;
                return (overrideSprite != null ? overrideSprite.pixelsPerUnit : 100f) / (c != null ? c.referencePixelsPerUnit : 100f);
            }
        }

        bool BorderSized { get { return type == Type.Sliced || type == Type.Tiled; } }

        public float minWidth { get { return overrideSprite != null && BorderSized ? (overrideSprite.border.x + overrideSprite.border.z) / pixelsPerUnit : 0f; } }
        public float minHeight { get { return overrideSprite != null && BorderSized ? (overrideSprite.border.y + overrideSprite.border.w) / pixelsPerUnit : 0f; } }
        /// <summary>
        /// Uses the whole sprite rect for every type, while Unity gives Sliced and Tiled images the
        /// border-based minimum size as their preferred size.
        /// </summary>
        public float preferredWidth { get { return overrideSprite != null ? overrideSprite.rect.width / pixelsPerUnit : 0f; } }
        public float preferredHeight { get { return overrideSprite != null ? overrideSprite.rect.height / pixelsPerUnit : 0f; } }
        public float flexibleWidth { get { return -1f; } }
        public float flexibleHeight { get { return -1f; } }
        public int layoutPriority { get { return 0; } }

        public void CalculateLayoutInputHorizontal() { }
        public void CalculateLayoutInputVertical() { }

        public override void SetNativeSize()
        {
            if (overrideSprite == null) return;
            // Anchors are left as they are; Unity first sets anchorMax to anchorMin, so on
            // stretched anchors its result differs.
            rectTransform.sizeDelta = overrideSprite.rect.size / pixelsPerUnit;
        }

        public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            if (alphaHitTestMinimumThreshold <= 0f) return true;
            if (alphaHitTestMinimumThreshold > 1f) return false;
            Sprite s = overrideSprite;
            if (s == null || s.texture == null) return true;
            Rect r = rectTransform.rect;
            // eventCamera is ignored here: the screen point goes straight into
            // InverseTransformPoint. Unity converts it with ScreenPointToLocalPointInRectangle
            // using that camera and also maps sliced and tiled borders.
            Vector2 local = rectTransform.InverseTransformPoint(screenPoint);
            float u = (local.x - r.x) / r.width, v = (local.y - r.y) / r.height;
            int x = Mathf.FloorToInt(s.rect.x + u * s.rect.width), y = Mathf.FloorToInt(s.rect.y + v * s.rect.height);
            return s.texture.GetPixel(x, y).a >= alphaHitTestMinimumThreshold;
        }
    }
}
