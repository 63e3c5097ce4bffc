// Stand-in for Unity's IEventSystemHandler: the base of the interfaces through which the event system calls components.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }
}
