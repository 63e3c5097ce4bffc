// Stand-in for Unity's CanvasScaler: keeps its scaling settings; in constant pixel size mode it gives its Canvas its
// scale factor and reference pixels per unit each frame (the screen-size and physical modes need a screen).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize = 0,
            ScaleWithScreenSize = 1,
            ConstantPhysicalSize = 2
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight = 0,
            Expand = 1,
            Shrink = 2
        }

        public enum Unit
        {
            Centimeters = 0,
            Millimeters = 1,
            Inches = 2,
            Points = 3,
            Picas = 4
        }

        float scale = 1f;

        public ScaleMode uiScaleMode { get; set; }
        public float scaleFactor { get { return scale; } set { scale = Mathf.Max(0.01f, value); } }
        public float referencePixelsPerUnit { get; set; } = 100f;
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
        public Unit physicalUnit { get; set; } = Unit.Points;
        public float fallbackScreenDPI { get; set; } = 96f;
        public float defaultSpriteDPI { get; set; } = 96f;
        public float dynamicPixelsPerUnit { get; set; } = 1f;

        protected virtual void Update()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null) return;
            canvas.referencePixelsPerUnit = referencePixelsPerUnit;
            if (uiScaleMode == ScaleMode.ConstantPixelSize) canvas.scaleFactor = scale;
        }
    }
}
