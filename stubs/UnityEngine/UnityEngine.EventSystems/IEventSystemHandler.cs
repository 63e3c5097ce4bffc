// Stand-in for Unity's IEventSystemHandler: the base of the interfaces the EventSystem sends its events to.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }
}
