// Stand-in for Unity's BaseInputModule: the base of the components that turn device input into events for an EventSystem.
namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : UIBehaviour
    {
        /// <summary>The EventSystem on the module's object.</summary>
        protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }

        /// <summary>The device input the module reads: the BaseInput on its object, added when first needed.</summary>
        public BaseInput input { get { return GetComponent<BaseInput>() ?? gameObject.AddComponent<BaseInput>(); } }

        /// <summary>Turns the frame's input into events.</summary>
        public virtual void Process() { }
    }
}
