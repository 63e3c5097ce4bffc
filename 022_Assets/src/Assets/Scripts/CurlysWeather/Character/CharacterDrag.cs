/*
 * Moves the object sideways with a UI pointer drag, setting its x to the pointer's world x and
 * keeping y and z. It raises GlobalGameEvents.Dragging with false when a drag begins and with true
 * when it ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CurlysWeather
{
    /// <summary>
    /// The character is dragged along the ground by a touch.
    /// </summary>
    public class CharacterDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private bool isDragging;

        public bool IsDragging { get { return isDragging; } }

        public void OnBeginDrag(PointerEventData eventData)
        {
            isDragging = true;
            GlobalGameEvents.Dragging(false);
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Drag events outside a begun drag, or with no main camera, leave the object where it
            // is.
            if (!isDragging || Camera.main == null) return;

            Vector3 position = transform.position;
            position.x = Camera.main.ScreenToWorldPoint(eventData.position).x;
            transform.position = position;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            isDragging = false;
            GlobalGameEvents.Dragging(true);
        }
    }
}
