/*
 * Lets an inventory icon be clicked or dragged out of a scrolling list to use its Item. A click
 * raises DroppedItem for ITEM and PART types, or DroppedProp for PROP types. A drag creates a
 * temporary copy of the icon that does not block raycasts, places it under the nearest parent
 * Canvas and moves it with the pointer. On release it raycasts from the main camera: a drop on an
 * object named "Character" raises DroppedItem for items and parts, while a drop elsewhere raises
 * DroppedProp for props. Each drag callback is also passed on to the parent ScrollRect so the list
 * still scrolls.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CurlysWeather
{
    public class DragItem : MonoBehaviour,
        IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private GameObject draggingIcon;
        private RectTransform draggingPlane;

        private UiItem uiItem;
        private ScrollRect scroll;

        private void Awake()
        {
            // The UiItem may sit on this object or on any parent; when none is found, clicks and
            // drops do nothing.
            this.uiItem = GetComponentInParent<UiItem>();
        }

        private void Start()
        {
            this.scroll = GetComponentInParent<ScrollRect>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {

            if (this.uiItem == null)
                return;

            var item = uiItem.Item;
            if (item == null)
                return;

            if (item.ObjectType == Parts.Item.AddType.ITEM ||
                item.ObjectType == Parts.Item.AddType.PART)
            {
                GlobalGameEvents.DroppedItem(item);
            }


            if (item.ObjectType == Parts.Item.AddType.PROP)
            {
                GlobalGameEvents.DroppedProp(item);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            this.draggingIcon = new GameObject("Dragging Icon");
            // SetAsLastSibling draws the icon above the other children of the canvas.
            this.draggingIcon.transform.SetParent(FindInParents<Canvas>(gameObject).transform, false);
            this.draggingIcon.transform.SetAsLastSibling();

            var image = this.draggingIcon.AddComponent<Image>();
            // turned off raycast check.
            var canvasGroup = this.draggingIcon.AddComponent<CanvasGroup>();
            canvasGroup.blocksRaycasts = false;

            image.sprite = GetComponent<Image>().sprite;
            image.SetNativeSize();

            // Starting plane only; SetDraggedPosition may use the RectTransform under the pointer
            // instead.
            this.draggingPlane = transform as RectTransform;

            SetDraggedPosition(this.draggingIcon, this.draggingPlane, eventData);

            this.scroll.OnBeginDrag(eventData);
        }

        private T FindInParents<T>(GameObject gameObject) where T : Behaviour
        {
            return gameObject.transform.GetComponentInParent<T>();
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (this.draggingIcon == null)
                return;

            SetDraggedPosition(this.draggingIcon, this.draggingPlane, eventData);
            this.scroll.OnDrag(eventData);            
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (this.draggingIcon == null)
                return;

            // Called before the icon is destroyed; Dropped itself ignores releases over UI.
            if (uiItem) Dropped(uiItem.Item, eventData.position);

            Destroy(this.draggingIcon);
            draggingIcon = null;
            this.scroll.OnEndDrag(eventData);
        }

        private bool IsHitByName(RaycastHit[] hits, string name)
        {
            for (int i = 0; i < hits.Length; i++)
            {
                if (hits[i].transform.name == name)
                    return true;
            }

            return false;
        }

        private void Dropped(Parts.Item item, Vector2 position)
        {
            if (InputManager.IsPointerOverUI())
                    return;
            
            var ray = Camera.main.ScreenPointToRay(position);
            var hits = Physics.RaycastAll(ray);
            
            // RaycastAll gathers every hit along the ray, and the extra Raycast only confirms
            // there is at least one. A PROP dropped on the character raises nothing, because the
            // else branch runs only when the character was not hit.
            if (Physics.Raycast(ray) && IsHitByName(hits, "Character"))
            {
                if (item.ObjectType == Parts.Item.AddType.ITEM ||
                    item.ObjectType == Parts.Item.AddType.PART)
                {
                    LogManager.LogFormat("mouse pointer dropped {0}", item.Id);
                    GlobalGameEvents.DroppedItem(item);
                }
            }
            else if(item.ObjectType == Parts.Item.AddType.PROP)
            {
                GlobalGameEvents.DroppedProp(item);
            }
        }

        private void SetDraggedPosition(GameObject draggingIcon, RectTransform draggingPlane, PointerEventData eventData)
        {
            // Only the local parameter is replaced; the draggingPlane field keeps the plane set in
            // OnBeginDrag.
            if (eventData.pointerEnter != null && eventData.pointerEnter.transform as RectTransform != null)
                draggingPlane = eventData.pointerEnter.transform as RectTransform;

            var rect = draggingIcon.GetComponent<RectTransform>();
            Vector3 globalMousePos;
            // The icon moves only when the screen point projects onto the plane; otherwise it
            // stays where it was.
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(draggingPlane, eventData.position, eventData.pressEventCamera, out globalMousePos))
            {
                rect.position = globalMousePos;
                rect.rotation = draggingPlane.rotation;
            }
        }
    }
}
