// Stand-in for Unity's BaseInput: the device input an input module reads, handed on from the legacy Input.
namespace UnityEngine.EventSystems
{
    public class BaseInput : UIBehaviour
    {
        public virtual int touchCount { get { return Input.touchCount; } }
        public virtual Touch GetTouch(int index) { return Input.GetTouch(index); }
        public virtual bool mousePresent { get { return Input.mousePresent; } }
        public virtual Vector2 mousePosition { get { return Input.mousePosition; } }
    }
}
