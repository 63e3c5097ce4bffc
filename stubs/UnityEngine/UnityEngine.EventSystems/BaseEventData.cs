// Stand-in for Unity's BaseEventData: an input event's link to its EventSystem (input module and selection).
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unity's BaseEventData also has used and Use(); this one has neither.
    /// </summary>
    public class BaseEventData
    {
        readonly EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }

        public BaseInputModule currentInputModule { get { return eventSystem.currentInputModule; } }

        public GameObject selectedObject
        {
            get { return eventSystem.currentSelectedGameObject; }
            set { eventSystem.SetSelectedGameObject(value, this); }
        }
    }
}
