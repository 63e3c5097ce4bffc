using System;
using UnityEngine;
using UnityEngine.EventSystems;

using Movement.Components;

namespace InputModule.Movement.Components
{
    /// <summary>
    /// Jumps a <see cref="Draggable"/> object when its drag ends: onto the object it was dropped on,
    /// or back to the position its drag started at when it was dropped on nothing.
    /// </summary>
    [RequireComponent(typeof(TransformJumper))]
    [AddComponentMenu("SolvoVex/Input/Interactive Object Jumper")]
    public class InteractiveObjectJumper : MonoBehaviour, IDragEventsSubscriber
    {
        /// <summary>
        /// Called when a jump of this component has finished: with the object jumped to (null when the object jumped back to a position in the world),
        /// the position the jump started at and the position it finished at.
        /// </summary>
        public event Action<GameObject, Vector3, Vector3> OnFinishedInteractiveJump;

        [SerializeField]
        [Tooltip("The jump height.")]
        float jumpHeight = 0.5f;

        [SerializeField]
        [Tooltip("The jump time (in seconds).")]
        float jumpTime = 0.5f;

        TransformJumper transformJumper;
        Draggable draggable;
        GameObject destinationObject;
        bool isJumping;

        void Awake()
        {
            transformJumper = GetComponent<TransformJumper>();
            transformJumper.OnFinishedJump += OnFinishedJump;

            draggable = GetComponent<Draggable>();
            if (draggable != null)
            {
                draggable.Subscribe(this);
            }
        }

        void OnDestroy()
        {
            if (transformJumper != null)
            {
                transformJumper.OnFinishedJump -= OnFinishedJump;
            }

            if (draggable != null)
            {
                draggable.Unsubscribe(this);
            }
        }

        void OnFinishedJump(Vector3 startPosition, Vector3 endPosition)
        {
            if (isJumping)
            {
                isJumping = false;
                OnFinishedInteractiveJump?.Invoke(destinationObject, startPosition, endPosition);
            }
        }

        void IDragEventsSubscriber.OnEndDrag(GameObject draggedObject, GameObject droppedOnObject, PointerEventData eventData)
        {
            destinationObject = droppedOnObject;
            Vector3 destination = droppedOnObject != null ? droppedOnObject.transform.position : draggable.LatestDragStartPosition;
            isJumping = true;
            transformJumper.Jump(destination, true, Quaternion.identity, jumpHeight, jumpTime);
        }

        void IDragEventsSubscriber.OnBeginDrag(GameObject draggedObject, PointerEventData eventData)
        {
        }

        void IDragEventsSubscriber.OnDrag(GameObject draggedObject, PointerEventData eventData)
        {
        }

        void IDragEventsSubscriber.OnHoverEnter(GameObject hovering, GameObject hoveredOver)
        {
        }

        void IDragEventsSubscriber.OnHoverExit(GameObject hovering, GameObject hoveredOver)
        {
        }
    }
}
