// Stand-in for Unity's IBeginDragHandler: called when a drag of the object starts.
namespace UnityEngine.EventSystems
{
    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }
}
