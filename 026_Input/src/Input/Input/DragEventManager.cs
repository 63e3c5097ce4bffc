namespace InputModule
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;

    /// <summary>
    /// Player input via a unified interface for keyboard, game controllers, mouse cursor, and touch.
    /// Works seamlessly with 2D/3D physics colliders and the Unity GUI system. Can trace your finger, throw objects around, pivot them...
    /// All supports automatic tweening of these interactions.
    /// <br/><br/>
    /// <b>[DragEventManager] is a class that provides the drag base event subscription methods.</b>
    /// </summary>
    public static class DragEventManager
    {
        private static List<IDragEventsSubscriber> subscribers = new List<IDragEventsSubscriber>();

        /// <summary>
        /// Global subscribe to receive drag events from all draggables.
        /// </summary>
        /// <param name="subscriber">The subscriber to subscribe</param>
        /// <param name="filter">A filter of selected Draggables to subscribe to, not supplying any will subscribe the subscriber to all existing and new Draggables.</param>
        /// <returns>True if every subscription was successful. In a filtered call, false gives no information about which Draggables subscribed successfully.</returns>
        public static bool Subscribe(IDragEventsSubscriber subscriber, params Draggable[] filter)
        {
            if (filter != null && filter.Length > 0)
            {
                bool isSuccess = true;
                for (int i = 0; i < filter.Length; i++)
                {
                    if (filter[i] != null)
                    {
                        if (!filter[i].Subscribe(subscriber))
                        {
                            isSuccess = false;
                        }
                    }
                    else
                    {
                        isSuccess = false;
                    }
                }

                return isSuccess;
            }
            else
            {
                if (!subscribers.Contains(subscriber))
                {
                    subscribers.Add(subscriber);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unsubscribe to receive drag events from an optional filter of Draggables.
        /// </summary>
        /// <param name="subscriber">The subscriber to unsubscribe.</param>
        /// <param name="filter">Optionally a filter of selected Draggables to unsubscribe from.</param>
        /// <returns>True if the subscriber is unsubscribed.</returns>
        public static bool Unsubscribe(IDragEventsSubscriber subscriber, params Draggable[] filter)
        {
            if (filter != null && filter.Length > 0)
            {
                bool isSuccess = true;
                for (int i = 0; i < filter.Length; i++)
                {
                    if (filter[i] != null)
                    {
                        if (!filter[i].Unsubscribe(subscriber))
                        {
                            isSuccess = false;
                        }
                    }
                    else
                    {
                        isSuccess = false;
                    }
                }

                return isSuccess;
            }

            return subscribers.Remove(subscriber);
        }

        internal static void OnBeginDrag(GameObject draggedObject, PointerEventData eventData)
        {
            for (int i = 0; i < subscribers.Count; i++)
            {
                subscribers[i].OnBeginDrag(draggedObject, eventData);
            }
        }

        internal static void OnDrag(GameObject draggedObject, PointerEventData eventData)
        {
            for (int i = 0; i < subscribers.Count; i++)
            {
                subscribers[i].OnDrag(draggedObject, eventData);
            }
        }

        internal static void OnEndDrag(GameObject draggedObject, GameObject droppedOnObject, PointerEventData eventData)
        {
            for (int i = 0; i < subscribers.Count; i++)
            {
                subscribers[i].OnEndDrag(draggedObject, droppedOnObject, eventData);
            }
        }
    }
}
