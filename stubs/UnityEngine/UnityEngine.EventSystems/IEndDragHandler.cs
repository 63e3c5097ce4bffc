// Stand-in for Unity's IEndDragHandler: a handler of the end of a drag, called by the EventSystem.
namespace UnityEngine.EventSystems
{
    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
