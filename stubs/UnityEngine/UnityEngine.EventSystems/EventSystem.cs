// Stand-in for Unity's EventSystem: the scene's input event dispatcher; current is the last one enabled.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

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
