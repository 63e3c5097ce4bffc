// Stand-in for Unity's RectTransformUtility: screen points on UI rectangles. The stand-in lays canvases out in screen
// pixels (a UI object's world position is its place on its screen, the camera's target for a camera canvas), so a
// screen point is taken into a rectangle's local space by its transform alone.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }

        /// <summary>The point of the rectangle's plane under the screen point, in world space.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 localPoint);
            worldPoint = rect.TransformPoint(localPoint);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 localPoint) && rect.rect.Contains(localPoint);
        }

        /// <summary>The rectangle snapped to whole pixels of the canvas.</summary>
        public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas)
        {
            Rect r = rectTransform.rect;
            return new Rect(Mathf.Round(r.x), Mathf.Round(r.y), Mathf.Round(r.width), Mathf.Round(r.height));
        }
    }
}
