// Stand-in for Unity's EventSystem: the scene's input event dispatcher; current is the last one enabled. It keeps the
// selected object and finds its input module on its own object.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public BaseInputModule currentInputModule { get { return GetComponent<BaseInputModule>(); } }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, null); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            currentSelectedGameObject = selected;
        }

        protected override void OnEnable()
        {
            current = this;
        }

        protected override void OnDisable()
        {
            if (current == this) current = null;
        }
    }
}
