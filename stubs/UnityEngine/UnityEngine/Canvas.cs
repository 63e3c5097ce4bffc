// Stand-in for Unity's Canvas: the root of a UI tree, keeping its scale settings; worldCamera is null for a
// screen-space overlay canvas, whose rectangles are in screen pixels. Nothing is drawn.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public Camera worldCamera { get; set; }
        public RenderMode renderMode { get; set; }
        public int targetDisplay { get; set; }
        public bool pixelPerfect { get; set; }
        public bool overridePixelPerfect { get; set; }
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }
}
