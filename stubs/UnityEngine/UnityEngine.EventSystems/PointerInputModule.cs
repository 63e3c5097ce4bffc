// Stand-in for Unity's PointerInputModule: an input module's pointer data, one a touch (by finger) or mouse button,
// with what is under each pointer found through the EventSystem's raycasters.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;
        public const int kMouseRightId = -2;
        public const int kMouseMiddleId = -3;

        readonly Dictionary<int, PointerEventData> pointerData = new Dictionary<int, PointerEventData>();
        readonly MouseState mouseState = new MouseState();

        public class MouseButtonEventData
        {
            public PointerEventData buttonData;
        }

        protected class ButtonState
        {
            public PointerEventData.InputButton button { get; set; }
            public MouseButtonEventData eventData { get; set; }
        }

        protected class MouseState
        {
            readonly List<ButtonState> states = new List<ButtonState>();

            public ButtonState GetButtonState(PointerEventData.InputButton button)
            {
                ButtonState state = states.Find(s => s.button == button);
                if (state == null) states.Add(state = new ButtonState { button = button, eventData = new MouseButtonEventData() });
                return state;
            }

            public void SetButtonState(PointerEventData.InputButton button, PointerEventData data)
            {
                GetButtonState(button).eventData.buttonData = data;
            }
        }

        PointerEventData GetPointerData(int id, Vector2 position, out bool created)
        {
            created = !pointerData.TryGetValue(id, out PointerEventData data);
            if (created) pointerData[id] = data = new PointerEventData(eventSystem) { pointerId = id, position = position };
            data.delta = position - data.position;
            data.position = position;
            if (eventSystem != null) eventSystem.Raycast(data);
            else data.pointerCurrentRaycast = default(RaycastResult);
            return data;
        }

        protected void RemovePointerData(PointerEventData data) { pointerData.Remove(data.pointerId); }

        /// <summary>The touch's pointer data: pressed when the touch began, released when it ended or was cancelled.</summary>
        protected PointerEventData GetTouchPointerEventData(Touch input, out bool pressed, out bool released)
        {
            // Unity also sets a touch's button to Left; this stub leaves the button unchanged.
            PointerEventData data = GetPointerData(input.fingerId, input.position, out bool created);
            pressed = created || input.phase == TouchPhase.Began;
            released = input.phase == TouchPhase.Ended || input.phase == TouchPhase.Canceled;
            if (pressed) data.delta = Vector2.zero;
            return data;
        }

        /// <summary>The mouse buttons' pointer data at the mouse position.</summary>
        protected virtual MouseState GetMousePointerEventData(int id)
        {
            // Unlike Unity, this reads no button press states and no scroll delta, only the mouse
            // position.
            PointerEventData left = GetPointerData(kMouseLeftId, input.mousePosition, out _);
            left.button = PointerEventData.InputButton.Left;
            mouseState.SetButtonState(PointerEventData.InputButton.Left, left);
            mouseState.SetButtonState(PointerEventData.InputButton.Right, Copy(left, kMouseRightId, PointerEventData.InputButton.Right));
            mouseState.SetButtonState(PointerEventData.InputButton.Middle, Copy(left, kMouseMiddleId, PointerEventData.InputButton.Middle));
            return mouseState;
        }

        PointerEventData Copy(PointerEventData from, int id, PointerEventData.InputButton button)
        {
            GetPointerData(id, from.position, out _).button = button;
            return pointerData[id];
        }

        /// <summary>Sends the pointer's enter and exit events: the stand-in's EventSystem sends those of the pointers its caller sends.</summary>
        protected virtual void ProcessMove(PointerEventData pointerEvent) { }

        /// <summary>Sends the pointer's drag events: the stand-in's EventSystem sends those of the pointers its caller sends.</summary>
        protected virtual void ProcessDrag(PointerEventData pointerEvent) { }
    }
}
