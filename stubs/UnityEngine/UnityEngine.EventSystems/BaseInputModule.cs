// Stand-in for Unity's BaseInputModule: the base of the components that turn device input into events for an EventSystem.
namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : UIBehaviour
    {
    }
}
