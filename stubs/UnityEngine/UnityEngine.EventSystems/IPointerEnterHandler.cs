// Stand-in for Unity's IPointerEnterHandler: called when a pointer comes over the object.
namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }
}
