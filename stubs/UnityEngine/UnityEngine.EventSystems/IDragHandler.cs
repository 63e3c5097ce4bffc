// Stand-in for Unity's IDragHandler: a handler of drag moves, called by the EventSystem.
namespace UnityEngine.EventSystems
{
    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
