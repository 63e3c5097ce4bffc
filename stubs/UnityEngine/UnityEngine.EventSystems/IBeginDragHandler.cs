// Stand-in for Unity's IBeginDragHandler: a handler of the start of a drag, called by the EventSystem.
namespace UnityEngine.EventSystems
{
    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }
}
