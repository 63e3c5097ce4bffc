// Stand-in for Unity's PointerEventData: the state of one pointer (touch or mouse button) across its events.
using System.Text;

namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        GameObject press;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            eligibleForClick = false;
            pointerId = -1;
            useDragThreshold = true;
        }

        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public float clickTime { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
        public bool useDragThreshold { get; set; }
        public int pointerId { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject lastPress { get; private set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }

        public GameObject pointerPress
        {
            get { return press; }
            set
            {
                if (press == value) return;
                lastPress = press;
                press = value;
            }
        }

        /// <summary>
        /// The camera comes from the worldCamera of the Canvas above the hit object, unlike Unity,
        /// which asks the raycast's module (its raycaster) for its eventCamera. So a hit with no
        /// Canvas parent gives null here, even when a camera's PhysicsRaycaster made it.
        /// </summary>
        public Camera enterEventCamera { get { return EventCamera(pointerCurrentRaycast); } }
        public Camera pressEventCamera { get { return EventCamera(pointerPressRaycast); } }

        static Camera EventCamera(RaycastResult hit)
        {
            Canvas canvas = hit.gameObject != null ? hit.gameObject.GetComponentInParent<Canvas>() : null;
            return canvas != null ? canvas.worldCamera : null;
        }

        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
        public bool IsScrolling() { return scrollDelta.sqrMagnitude > 0f; }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("Position: " + position);
            sb.AppendLine("Delta: " + delta);
            sb.AppendLine("Button: " + button);
            sb.AppendLine("Eligible For Click: " + eligibleForClick);
            sb.AppendLine("Pointer Enter: " + pointerEnter);
            sb.AppendLine("Pointer Press: " + pointerPress);
            sb.AppendLine("Last Pointer Press: " + lastPress);
            sb.AppendLine("Pointer Drag: " + pointerDrag);
            sb.AppendLine("Use Drag Threshold: " + useDragThreshold);
            sb.AppendLine("Current Raycast: " + pointerCurrentRaycast);
            sb.AppendLine("Press Raycast: " + pointerPressRaycast);
            return sb.ToString();
        }
    }
}
