// Stand-in for Unity's IPointerClickHandler: called when a pointer is pressed and released on the object.
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
