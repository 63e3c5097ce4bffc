// Stand-in for Unity's IPointerUpHandler: called when the pointer pressed on the object is released.
namespace UnityEngine.EventSystems
{
    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
