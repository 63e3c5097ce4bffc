// Stand-in for Unity's IPointerDownHandler: called when a pointer is pressed on the object.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
