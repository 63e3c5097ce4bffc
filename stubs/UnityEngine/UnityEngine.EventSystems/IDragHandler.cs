// Stand-in for Unity's IDragHandler: called each time the pointer dragging the object moves.
namespace UnityEngine.EventSystems
{
    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
