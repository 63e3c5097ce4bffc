namespace InputModule
{
    using System.Collections.Generic;
    using UnityEngine.EventSystems;

    /// <summary>
    /// Player input via a unified interface for keyboard, game controllers, mouse cursor, and touch.
    /// Works seamlessly with 2D/3D physics colliders and the Unity GUI system. Can trace your finger, throw objects around, pivot them...
    /// All supports automatic tweening of these interactions.
    /// <br/><br/>
    /// <b>[Pressable] is used to set if you want a gameobject to support pressing with the player's input.</b>
    /// </summary>
    [UnityEngine.AddComponentMenu("SolvoVex/Input/Pressable")]
    [UnityEngine.DisallowMultipleComponent]
    public class Pressable : InputComponent, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        private List<IPointerEventsSubscriber> subscriberList = new List<IPointerEventsSubscriber>();

        /// <summary>
        /// Used to eliminate the click event that can be wrongly triggered if you do some resetting between OnPointerUp and OnPointerClick.
        /// </summary>
        public bool ShouldTriggerNextClick
        {
            get; set;
        }

        /// <inheritdoc/>
        public void OnPointerEnter(PointerEventData eventData)
        {
            PointerEventManager.OnPointerEnter(this.gameObject, eventData);

            for (int i = 0; i < this.subscriberList.Count; i++)
            {
                this.subscriberList[i].OnPointerEnter(this.gameObject, eventData);
            }
        }

        /// <inheritdoc/>
        public void OnPointerExit(PointerEventData eventData)
        {
            PointerEventManager.OnPointerExit(this.gameObject, eventData);

            for (int i = 0; i < this.subscriberList.Count; i++)
            {
                this.subscriberList[i].OnPointerExit(this.gameObject, eventData);
            }
        }

        /// <inheritdoc/>
        public void OnPointerDown(PointerEventData eventData)
        {
            PointerEventManager.OnPointerDown(this.gameObject, eventData);

            for (int i = 0; i < this.subscriberList.Count; i++)
            {
                this.subscriberList[i].OnPointerDown(this.gameObject, eventData);
            }
        }

        /// <inheritdoc/>
        public void OnPointerUp(PointerEventData eventData)
        {
            PointerEventManager.OnPointerUp(this.gameObject, eventData);

            for (int i = 0; i < this.subscriberList.Count; i++)
            {
                this.subscriberList[i].OnPointerUp(this.gameObject, eventData);
            }
        }

        /// <inheritdoc/>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (this.ShouldTriggerNextClick)
            {
                PointerEventManager.OnPointerClick(this.gameObject, eventData);

                for (int i = 0; i < this.subscriberList.Count; i++)
                {
                    this.subscriberList[i].OnPointerClick(this.gameObject, eventData);
                }
            }
            else
            {
                this.ShouldTriggerNextClick = true;
            }
        }

        /// <summary>
        /// Subscribe to receive pressable events from this pressable.
        /// </summary>
        /// <param name="subscriber"></param>
        /// <returns>True if the subscriber is subscribed.</returns>
        public bool Subscribe(IPointerEventsSubscriber subscriber)
        {
            if (!this.subscriberList.Contains(subscriber))
            {
                this.subscriberList.Add(subscriber);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Unsubscribe from receiving pressable events from this pressable.
        /// </summary>
        /// <param name="subscriber"></param>
        /// <returns>True if the subscriber is unsubscribed.</returns>
        public bool Unsubscribe(IPointerEventsSubscriber subscriber)
        {
            return this.subscriberList.Remove(subscriber);
        }

        /// <summary>
        /// Reset the settings.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();

            this.ValidatePhysicsRaycaster();
        }

        /// <summary>
        /// Start is called on the frame when a script is enabled just before any of the Update methods are called the first time.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            this.ShouldTriggerNextClick = true;
        }
    }
}
