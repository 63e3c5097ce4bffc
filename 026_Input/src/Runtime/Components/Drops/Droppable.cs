using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace InputModule
{
	/// <summary>
	/// Add to an object to allow other draggable objects to be dropped on them, or allow them to be probed to see if anything is currently dragged onto them.
	/// </summary>
	[AddComponentMenu("SolvoVex/Input/Droppable")]
	[DisallowMultipleComponent]
	public class Droppable : InputComponent, IDroppedOnHandler, IHoverHandler, ICanvasRaycastFilter
	{
		List<IDroppedOnEventsSubscriber> subscriberList = new List<IDroppedOnEventsSubscriber>();
		Queue<GameObject> droppedOnEvents = new Queue<GameObject>();
		Queue<GameObject> liftedFromEvents = new Queue<GameObject>();
		Queue<GameObject> hoveredEnterEvents = new Queue<GameObject>();
		Queue<GameObject> hoveredExitEvents = new Queue<GameObject>();

		#region Draggable event listeners
		/// <summary>
		/// Event called whenever a draggable component is dropped on top of or near this component.
		/// </summary>
		/// <param name="droppedObject">The object that was dropped.</param>
		/// <param name="eventData">The event data.</param>
		public void OnDrop(GameObject droppedObject, PointerEventData eventData)
		{
			if (!droppedOnEvents.Contains(droppedObject))
			{
				droppedOnEvents.Enqueue(droppedObject);
			}
		}

		/// <summary>
		/// Event called whenever a draggable component is lifted from an object incl. this component.
		/// </summary>
		/// <param name="liftedObject">The object that was lifted.</param>
		/// <param name="eventData">The event data.</param>
		public void OnLift(GameObject liftedObject, PointerEventData eventData)
		{
			if (!liftedFromEvents.Contains(liftedObject))
			{
				liftedFromEvents.Enqueue(liftedObject);
			}
		}

		/// <summary>
		/// Event called whenever a draggable component is being dragged or dropped on top of or near this component.
		/// </summary>
		/// <param name="hoveringObject">The object that is hovering.</param>
		/// <param name="eventData">The event data.</param>
		public void OnHoverEnter(GameObject hoveringObject, PointerEventData eventData)
		{
			if (!hoveredEnterEvents.Contains(hoveringObject))
			{
				hoveredEnterEvents.Enqueue(hoveringObject);
			}
		}

		/// <summary>
		/// Event called whenever a draggable component is dragged away or lifted from an object incl. this component.
		/// </summary>
		/// <param name="hoveringObject">The object that is hovering.</param>
		/// <param name="eventData">The event data.</param>
		public void OnHoverExit(GameObject hoveringObject, PointerEventData eventData)
		{
			if (!hoveredExitEvents.Contains(hoveringObject))
			{
				hoveredExitEvents.Enqueue(hoveringObject);
			}
		}
		#endregion

		/// <summary>
		/// Makes the Droppable not interfere with the ICanvasRaycastFilter system.
		/// </summary>
		/// <param name="screenPosition">The screen position.</param>
		/// <param name="raycastCamera">The raycast camera.</param>
		/// <returns>False, because returning true would mean something is dropped onto the Droppable.</returns>
		public bool IsRaycastLocationValid(Vector2 screenPosition, Camera raycastCamera)
		{
			return false;
		}

		/// <summary>
		/// Adds a subscriber to listen to dropped on events.
		/// </summary>
		/// <param name="subscriber">The subscriber.</param>
		/// <returns>True if the subscriber was successfully added, false otherwise.</returns>
		public bool Subscribe(IDroppedOnEventsSubscriber subscriber)
		{
			if (!subscriberList.Contains(subscriber))
			{
				subscriberList.Add(subscriber);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Removes a subscriber from the dropped on events.
		/// </summary>
		/// <param name="subscriber">The subscriber.</param>
		/// <returns>True if the subscriber was successfully removed, false otherwise.</returns>
		public bool Unsubscribe(IDroppedOnEventsSubscriber subscriber)
		{
			return subscriberList.Remove(subscriber);
		}

		protected override void Reset()
		{
			base.Reset();
			if (UIObject)
			{
				Collider2D collider = gameObject.GetComponent<Collider2D>();
				if (!collider)
				{
					gameObject.AddComponent<BoxCollider2D>();
				}
				else if (!collider.enabled)
				{
					collider.enabled = true;
				}
			}
		}

		private void Update()
		{
			if (droppedOnEvents.Count > 0)
			{
				GameObject droppedOn = droppedOnEvents.Dequeue();
				DropEventManager.OnDroppedOn(droppedOn, gameObject);
				for (int i = 0; i < subscriberList.Count; i++)
				{
					subscriberList[i].OnDroppedOn(droppedOn, gameObject);
				}
			}

			if (liftedFromEvents.Count > 0)
			{
				GameObject liftedFrom = liftedFromEvents.Dequeue();
				DropEventManager.OnLiftedFrom(liftedFrom, gameObject);
				for (int i = 0; i < subscriberList.Count; i++)
				{
					subscriberList[i].OnLiftedFrom(liftedFrom, gameObject);
				}
			}

			if (hoveredEnterEvents.Count > 0)
			{
				GameObject hovering = hoveredEnterEvents.Dequeue();
				DropEventManager.OnHoverEnter(hovering, gameObject);
				for (int i = 0; i < subscriberList.Count; i++)
				{
					subscriberList[i].OnHoverEnter(hovering, gameObject);
				}
			}

			if (hoveredExitEvents.Count > 0)
			{
				GameObject hoveredPast = hoveredExitEvents.Dequeue();
				DropEventManager.OnHoverExit(hoveredPast, gameObject);
				for (int i = 0; i < subscriberList.Count; i++)
				{
					subscriberList[i].OnHoverExit(hoveredPast, gameObject);
				}
			}
		}
	}
}
