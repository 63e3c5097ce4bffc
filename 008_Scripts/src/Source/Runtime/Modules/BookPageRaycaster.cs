/*
 * Graphic raycaster that lets a canvas receive input through a proxy region. A screen pointer is
 * checked against the target display, mapped into proxyArea's rect as 0 to 1 coordinates, then
 * scaled to the event camera's viewport or the display size. The mapped point is stored in
 * lastPointerPosition for BookInputModule and used for the base raycast; without a proxyArea it
 * behaves as a plain GraphicRaycaster.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WelveTro.UI
{
    [AddComponentMenu("SolvoVex/WelveTro/Book Page Raycaster")]
    [RequireComponent(typeof(Canvas))]
    public sealed class BookPageRaycaster : GraphicRaycaster
    {
        /// <summary>
        /// Screen-space point from the last successful proxy mapping, read by BookInputModule to
        /// rewrite pointer positions.
        /// </summary>
        internal Vector2 lastPointerPosition = Vector2.zero;

        private Canvas canvas;

        [Tooltip("The rect transform to use as a proxy for the received input events.")]
        [SerializeField]
        private RectTransform proxyArea = null;
        [Tooltip("The camera to use as a proxy for the received input events.")]
        [SerializeField]
        private Camera proxyCamera = null;
        
        private void Awake()
        {
            base.Awake();
            canvas = GetComponent<Canvas>();
        }

        private bool TransformPosition(Vector2 screenPoint, int displayIndex, out Vector2 newScreenPoint)
        {
            Vector2 outputPoint;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(proxyArea, screenPoint, proxyCamera, out outputPoint))
            {
                newScreenPoint = Vector2.zero;
                return false;
            }

            // The local point is relative to the pivot, so adding pivot times size shifts it to
            // the bottom-left corner: a 200x100 rect with pivot (0.5,0.5) turns local (50,-25)
            // into (150,25), normalized (0.75,0.25).
            Rect rect = proxyArea.rect;
            outputPoint.x += proxyArea.pivot.x * rect.width;
            outputPoint.y += proxyArea.pivot.y * rect.height;
            Vector2 normalized = new Vector2(outputPoint.x / rect.width, outputPoint.y / rect.height);
            // Points outside the proxy rect produce no hits.
            if (normalized.x < 0.0f || normalized.y < 0.0f || normalized.x > 1.0f || normalized.y > 1.0f)
            {
                newScreenPoint = Vector2.zero;
                return false;
            }

            Camera camera = eventCamera;
            if (camera != null)
            {
                newScreenPoint = camera.ViewportToScreenPoint(normalized);
                return true;
            }

            float width = Screen.width;
            float height = Screen.height;
            // Display 0 and out-of-range indices keep Screen's size.
            if (displayIndex > 0 && displayIndex < Display.displays.Length)
            {
                Display display = Display.displays[displayIndex];
                width = display.systemWidth;
                height = display.systemHeight;
            }
            newScreenPoint = new Vector2(normalized.x * width, normalized.y * height);
            return true;
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            if (proxyArea != null)
            {
                int targetDisplay;
                if (canvas.renderMode == RenderMode.ScreenSpaceOverlay || eventCamera == null)
                    targetDisplay = canvas.targetDisplay;
                else
                    targetDisplay = eventCamera.targetDisplay;
                // RelativeMouseAt returns zero when no display-relative point is available;
                // otherwise z holds the display index, and pointers on other displays are ignored.
                Vector3 pointerPos = Display.RelativeMouseAt(eventData.position);
                if (pointerPos != Vector3.zero)
                {
                    int eventDisplayIndex = (int)pointerPos.z;
                    if (eventDisplayIndex != targetDisplay)
                        return;
                }
                else
                    pointerPos = eventData.position;
                Vector2 screenPoint = pointerPos;
                Vector2 proxyPoint;
                if (!TransformPosition(screenPoint, targetDisplay, out proxyPoint))
                    return;
                lastPointerPosition = proxyPoint;
                // The position is swapped only around base.Raycast and then set back to the
                // pre-mapping point.
                eventData.position = proxyPoint;
                base.Raycast(eventData, resultAppendList);
                eventData.position = screenPoint;
            }
            else
                base.Raycast(eventData, resultAppendList);
        }
    }
}
