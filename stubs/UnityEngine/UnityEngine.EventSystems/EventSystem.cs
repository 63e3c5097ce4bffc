// Stand-in for Unity's EventSystem: the scene's input event dispatcher; current is the last one enabled. It keeps the
// selected object and finds its input module on its own object; pointers its caller sends reach the objects under them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public BaseInputModule currentInputModule { get { return GetComponent<BaseInputModule>(); } }
        public bool sendNavigationEvents { get; set; } = true;
        /// <summary>How far (in pixels) a pointer moves before a press becomes a drag.</summary>
        public int pixelDragThreshold { get; set; } = 10;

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

        /// <summary>What every enabled raycaster in the scene finds under the pointer, nearest first (of graphics, the one drawn on top).</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (BaseRaycaster raycaster in FindObjectsOfType<BaseRaycaster>())
                if (raycaster.isActiveAndEnabled) raycaster.Raycast(eventData, raycastResults);
            raycastResults.Sort((a, b) => a.distance != b.distance ? a.distance.CompareTo(b.distance) : b.depth.CompareTo(a.depth)); // nearest, then drawn on top
            for (int i = 0; i < raycastResults.Count; i++)
            {
                RaycastResult r = raycastResults[i];
                r.index = i;
                raycastResults[i] = r;
            }
        }

        /// <summary>Whether the mouse pointer is over an object that a raycaster of the scene finds.</summary>
        public bool IsPointerOverGameObject()
        {
            var results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, results);
            return results.Count > 0;
        }

        // Stand-in only, no Unity counterpart: a caller presses, moves and releases a pointer (a touch, by its id) at
        // screen positions, and the event system sends the pointer, drag and click events to the handlers of the
        // objects under it, as Unity's input module does with a touch.

        readonly Dictionary<int, PointerEventData> pointers = new Dictionary<int, PointerEventData>();
        readonly Dictionary<int, List<GameObject>> hovered = new Dictionary<int, List<GameObject>>();

        public PointerEventData PointerDown(Vector2 screenPosition, int pointerId = 0)
        {
            var data = new PointerEventData(this) { pointerId = pointerId, position = screenPosition, pressPosition = screenPosition, eligibleForClick = true };
            pointers[pointerId] = data;
            hovered[pointerId] = new List<GameObject>();
            GameObject target = Raycast(data);
            EnterAndExit(data, target);
            data.pointerPressRaycast = data.pointerCurrentRaycast;
            data.pointerPress = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data)) ?? GetEventHandler<IPointerClickHandler>(target);
            data.rawPointerPress = target;
            data.clickTime = Time.unscaledTime;
            data.pointerDrag = GetEventHandler<IDragHandler>(target);
            return data;
        }

        public void PointerMove(Vector2 screenPosition, int pointerId = 0)
        {
            PointerEventData data = pointers[pointerId];
            data.delta = screenPosition - data.position;
            data.position = screenPosition;
            EnterAndExit(data, Raycast(data));
            if (data.pointerDrag == null) return;
            if (!data.dragging && (!data.useDragThreshold || (screenPosition - data.pressPosition).sqrMagnitude >= pixelDragThreshold * pixelDragThreshold))
            {
                Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
                data.dragging = true;
            }
            if (!data.dragging) return;
            if (data.pointerPress != data.pointerDrag)
            {
                Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
                data.eligibleForClick = false;
                data.pointerPress = null;
                data.rawPointerPress = null;
            }
            Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
        }

        public void PointerUp(Vector2 screenPosition, int pointerId = 0)
        {
            PointerEventData data = pointers[pointerId];
            data.delta = screenPosition - data.position;
            data.position = screenPosition;
            GameObject target = Raycast(data);
            Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            if (data.eligibleForClick && data.pointerPress != null && data.pointerPress == GetEventHandler<IPointerClickHandler>(target))
                Execute<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
            if (data.dragging) Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
            data.dragging = false;
            data.pointerDrag = null;
            EnterAndExit(data, null); // the touch ends: it leaves what it was over
            pointers.Remove(pointerId);
            hovered.Remove(pointerId);
        }

        /// <summary>Sets the pointer's current raycast to the first thing under it; gives that thing's object.</summary>
        internal GameObject Raycast(PointerEventData data)
        {
            var results = new List<RaycastResult>();
            RaycastAll(data, results);
            data.pointerCurrentRaycast = results.FirstOrDefault();
            return data.pointerCurrentRaycast.gameObject;
        }

        // Exits the objects the pointer left and enters those it came over, up to the root they share.
        void EnterAndExit(PointerEventData data, GameObject target)
        {
            List<GameObject> over = hovered[data.pointerId];
            if (target == null || data.pointerEnter == null)
            {
                foreach (GameObject g in over.ToArray()) Execute<IPointerExitHandler>(g, h => h.OnPointerExit(data));
                over.Clear();
                if (target == null)
                {
                    data.pointerEnter = null;
                    return;
                }
            }
            if (data.pointerEnter == target) return;
            Transform commonRoot = null;
            for (Transform t = target.transform; t != null && commonRoot == null; t = t.parent)
                if (data.pointerEnter != null && data.pointerEnter.transform.IsChildOf(t)) commonRoot = t;
            if (data.pointerEnter != null)
                for (Transform t = data.pointerEnter.transform; t != null && t != commonRoot; t = t.parent)
                {
                    Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
                    over.Remove(t.gameObject);
                }
            data.pointerEnter = target;
            for (Transform t = target.transform; t != null && t != commonRoot; t = t.parent)
            {
                Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
                over.Add(t.gameObject);
            }
        }

        static IEnumerable<T> Handlers<T>(GameObject target)
        {
            return target == null ? Enumerable.Empty<T>() : target.GetComponents<Component>().Where(c => !(c is Behaviour b) || b.isActiveAndEnabled).OfType<T>();
        }

        internal static bool Execute<T>(GameObject target, Action<T> call)
        {
            T[] handlers = Handlers<T>(target).ToArray();
            foreach (T handler in handlers) call(handler);
            return handlers.Length > 0;
        }

        static GameObject ExecuteHierarchy<T>(GameObject root, Action<T> call)
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                if (Execute(t.gameObject, call)) return t.gameObject;
            return null;
        }

        static GameObject GetEventHandler<T>(GameObject root)
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Any()) return t.gameObject;
            return null;
        }
    }
}
