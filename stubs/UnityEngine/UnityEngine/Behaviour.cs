// Stand-in for Unity's Behaviour: a component that can be enabled and disabled, with OnEnable/OnDisable calls.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (gameObject == null || !gameObject.activeInHierarchy || !awoken) return;
                Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && gameObject != null && gameObject.activeInHierarchy && !destroyed; } }
    }
}
