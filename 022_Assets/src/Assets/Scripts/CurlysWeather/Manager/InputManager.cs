using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CurlysWeather
{
    /// <summary>
    /// Touch (or mouse) input of the game: the first touch is the pointer.
    /// </summary>
    public static class InputManager
    {
        private static readonly RaycastHit2D[] hits2D = new RaycastHit2D[16];

        public static bool IsTouchDown()
        {
            if (Input.touchCount > 0)
            {
                return Input.GetTouch(0).phase == TouchPhase.Began;
            }
            return Input.GetMouseButtonDown(0);
        }

        public static bool IsTouchUp()
        {
            if (Input.touchCount > 0)
            {
                TouchPhase phase = Input.GetTouch(0).phase;
                return phase == TouchPhase.Ended || phase == TouchPhase.Canceled;
            }
            return Input.GetMouseButtonUp(0);
        }

        /// <summary>
        /// Is the pointer over a UI graphic? (UI takes the touch before the objects of the scene)
        /// </summary>
        public static bool IsPointerOverUI()
        {
            if (EventSystem.current == null)
            {
                return false;
            }

            return RaycastUI().Exists(result => result.module is GraphicRaycaster);
        }

        /// <summary>
        /// Is the pointer over this UI object or one of its children?
        /// </summary>
        public static bool IsTouchedThisUI(GameObject obj)
        {
            if (obj == null || EventSystem.current == null)
            {
                return false;
            }

            return RaycastUI().Exists(result => result.gameObject.transform.IsChildOf(obj.transform));
        }

        private static List<RaycastResult> RaycastUI()
        {
            var eventData = new PointerEventData(EventSystem.current);
            eventData.position = PointerPosition();
            var results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, results);
            return results;
        }

        /// <summary>
        /// Is the object's collider (2D or 3D) under the pointer?
        /// </summary>
        public static bool IsTouchedThisObject(GameObject obj)
        {
            if (obj == null || Camera.main == null)
            {
                return false;
            }

            Ray ray = Camera.main.ScreenPointToRay(PointerPosition());

            int count = Physics2D.GetRayIntersectionNonAlloc(ray, hits2D);
            for (int i = 0; i < count; i++)
            {
                if (hits2D[i].collider.gameObject == obj)
                {
                    return true;
                }
            }

            foreach (var hit in Physics.RaycastAll(ray))
            {
                if (hit.collider.gameObject == obj)
                {
                    return true;
                }
            }

            return false;
        }

        private static Vector2 PointerPosition()
        {
            if (Input.touchCount > 0)
            {
                return Input.GetTouch(0).position;
            }
            return Input.mousePosition;
        }
    }
}
