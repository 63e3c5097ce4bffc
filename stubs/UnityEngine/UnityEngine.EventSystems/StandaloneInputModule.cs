// Stand-in for Unity's StandaloneInputModule: the input module for mouse and touch; the stand-in's EventSystem
// takes the pointers its caller sends, so the module's own processing steps send no events.
namespace UnityEngine.EventSystems
{
    public class StandaloneInputModule : PointerInputModule
    {
        protected bool SendUpdateEventToSelectedObject() { return false; }
        protected bool SendMoveEventToSelectedObject() { return false; }
        protected bool SendSubmitEventToSelectedObject() { return false; }
        protected void ProcessMouseEvent() { }
        protected void ProcessTouchPress(PointerEventData pointerEvent, bool pressed, bool released) { }
    }
}
