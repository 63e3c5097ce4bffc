// Stand-in for Unity's IPointerClickHandler: a handler of pointer clicks, called by the EventSystem.
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
