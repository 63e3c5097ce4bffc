using UnityEngine;
using UnityEngine.EventSystems;

namespace Acronym
{
    /// <summary>
    /// A page element the reader can drag around; a page restart puts it back where it started.
    /// </summary>
    public class UIDraggable : MonoBehaviour, IDragHandler
    {
        private Vector2 startPosition;

        private void Awake()
        {
            startPosition = ((RectTransform)transform).anchoredPosition;
        }

        public void OnDrag(PointerEventData eventData)
        {
            ((RectTransform)transform).anchoredPosition += eventData.delta;
        }

        public void ResetPosition()
        {
            ((RectTransform)transform).anchoredPosition = startPosition;
        }
    }
}
