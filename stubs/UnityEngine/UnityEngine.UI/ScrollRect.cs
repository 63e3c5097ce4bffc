// Stand-in for Unity's ScrollRect: a drag moves its content by the pointer's movement (horizontally, vertically, as
// set); there is no inertia or elastic end.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public bool inertia { get; set; } = true;

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null) return;
            Vector3 position = content.localPosition;
            if (horizontal) position.x += eventData.delta.x;
            if (vertical) position.y += eventData.delta.y;
            content.localPosition = position;
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}
