/*
 * Routes input events to listeners through static managers, one for each event family: drop,
 * pointer, draw and trace. Each manager keeps one global subscriber list. Calling Subscribe with
 * no filter adds the subscriber to that list. Calling it with filter components hands the
 * subscriber to each component's own Subscribe and leaves the global list untouched. The internal
 * On methods pass one event to every global subscriber in list order, and the static lists are
 * shared by the whole program until Unsubscribe removes an entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace InputModule
{
	/// <summary>
	/// Members take the integer values 0 to 20 in declaration order. InputCommunicator casts them
	/// to int as message IDs, so inserting or reordering members changes the numbers that listeners
	/// receive.
	/// </summary>
	public enum InputEventType
	{
		BeginDrag,
		Drag,
		EndDrag,
		Drop,
		Lift,
		HoverEnter,
		HoverExit,
		PointerEnter,
		PointerExit,
		PointerDown,
		PointerUp,
		PointerClick,
		BeginDraw,
		Draw,
		EndDraw,
		TracePointHit,
		TraceSuccess,
		TraceGroupDone,
		TracePointIsTraceable,
		TraceFail,
		TraceEnd
	}

	/// <summary>
	/// Unlike the other drag callbacks, OnEndDrag takes two GameObjects, adding the object the drag
	/// ended on before the pointer data.
	/// </summary>
	public interface IDragEventsSubscriber
	{
		void OnBeginDrag(GameObject draggedObject, PointerEventData eventData);
		void OnDrag(GameObject draggedObject, PointerEventData eventData);
		void OnEndDrag(GameObject draggedObject, GameObject droppedOnObject, PointerEventData eventData);

		void OnHoverEnter(GameObject hovering, GameObject hoveredOver);
		void OnHoverExit(GameObject hovering, GameObject hoveredOver);
	}
	/// <summary>
	/// Callbacks receive the hovering object together with the raw pointer data, rather than the
	/// object pair used by the subscriber interfaces.
	/// </summary>
	public interface IHoverHandler
	{
		void OnHoverEnter(GameObject hoveringObject, PointerEventData eventData);
		void OnHoverExit(GameObject hoveringObject, PointerEventData eventData);
	}

	public interface IDroppedOnEventsSubscriber
	{
		void OnDroppedOn(GameObject dropped, GameObject droppedOn);
		void OnLiftedFrom(GameObject lifted, GameObject liftedFrom);

		void OnHoverEnter(GameObject hovering, GameObject hoveredOver);
		void OnHoverExit(GameObject hovering, GameObject hoveredOver);
	}

	public interface IDroppedOnHandler
	{
		void OnDrop(GameObject droppedObject, PointerEventData eventData);
		void OnLift(GameObject liftedObject, PointerEventData eventData);
	}

	/// <summary>
	/// Only unfiltered subscribers are kept here. A subscriber passed with filters is stored by
	/// each Droppable and is not added to this list.
	/// </summary>
	public static class DropEventManager
	{
		/// <summary>
		/// Returns true only if every filter entry was non-null and accepted the subscriber. The
		/// loop does not stop at the first failure, so with filter {a, null} the subscriber is
		/// still attached to a and the call returns false. Without a filter, it returns false if
		/// the subscriber is already listed, which keeps each listener in the global list at most
		/// once.
		/// </summary>
		public static bool Subscribe(IDroppedOnEventsSubscriber subscriber, params Droppable[] filter)
		{
			// An omitted params argument arrives as an empty array and an explicit null arrives as
			// null. Both fall through to the global list.
			if (filter != null && filter.Length > 0)
			{
				bool success = true;
				for (int i = 0; i < filter.Length; i++)
					if (filter[i] != null)
					{
						if (!filter[i].Subscribe(subscriber))
							success = false;
					}
					else
						success = false;

				return success;
			}

			if (!subscribers.Contains(subscriber))
			{
				subscribers.Add(subscriber);
				return true;
			}
			else
				return false;
		}
		/// <summary>
		/// Mirrors Subscribe. With filters, it returns false if any entry is null or refuses
		/// removal, but the remaining entries are still processed. Without filters, it returns
		/// false when the subscriber was not in the global list. Removing from filter components
		/// leaves a global registration in place, and the reverse is also true.
		/// </summary>
		public static bool Unsubscribe(IDroppedOnEventsSubscriber subscriber, params Droppable[] filter)
		{
			if (filter != null && filter.Length > 0)
			{
				bool success = true;
				for (int i = 0; i < filter.Length; i++)
					if (filter[i] != null)
					{
						if (!filter[i].Unsubscribe(subscriber))
							success = false;
					}
					else
						success = false;

				return success;
			}

			return subscribers.Remove(subscriber);
		}

		/// <summary>
		/// Count is read again on each pass, so a subscriber added during dispatch is called in the
		/// same pass.
		/// </summary>
		internal static void OnDroppedOn(GameObject dropped, GameObject droppedOn)
		{
			for (int i = 0; i < subscribers.Count; i++)
				subscribers[i].OnDroppedOn(dropped, droppedOn);
		}
		internal static void OnLiftedFrom(GameObject lifted, GameObject liftedFrom)
		{
			for (int i = 0; i < subscribers.Count; i++)
				subscribers[i].OnLiftedFrom(lifted, liftedFrom);
		}

		internal static void OnHoverEnter(GameObject hovering, GameObject hoveredOver)
		{
			for (int i = 0; i < subscribers.Count; i++)
				subscribers[i].OnHoverEnter(hovering, hoveredOver);
		}
		internal static void OnHoverExit(GameObject hovering, GameObject hoveredOver)
		{
			for (int i = 0; i < subscribers.Count; i++)
				subscribers[i].OnHoverExit(hovering, hoveredOver);
		}

		/// <summary>
		/// Insertion order decides call order during dispatch. Nothing in this class clears the
		/// list, so entries stay until Unsubscribe removes them.
		/// </summary>
		private static List<IDroppedOnEventsSubscriber> subscribers = new List<IDroppedOnEventsSubscriber>();
	}

	public interface IPointerEventsSubscriber
	{
		void OnPointerEnter(GameObject objectOnPointer, PointerEventData eventData);
		void OnPointerExit(GameObject objectOnPointer, PointerEventData eventData);
		void OnPointerDown(GameObject objectOnPointer, PointerEventData eventData);
		void OnPointerUp(GameObject objectOnPointer, PointerEventData eventData);
		void OnPointerClick(GameObject objectOnPointer, PointerEventData eventData);
	}
	/// <summary>
	/// Uses the same subscription scheme as DropEventManager, with Pressable components as filters.
	/// Each of the five pointer callbacks is forwarded with its PointerEventData unchanged.
	/// </summary>
	public static class PointerEventManager
	{
		public static bool Subscribe(IPointerEventsSubscriber subscriber, params Pressable[] filter)
		{
			if (filter != null && filter.Length > 0)
			{
				bool success = true;
				for (int i = 0; i < filter.Length; i++)
					if (filter[i] != null)
					{
						if (!filter[i].Subscribe(subscriber))
							success = false;
					}
					else
						success = false;

				return success;
			}

			if (!subscribers.Contains(subscriber))
			{
				subscribers.Add(subscriber);
				return true;
			}
			else
				return false;
		}
		public static bool Unsubscribe(IPointerEventsSubscriber subscriber, params Pressable[] filter)
		{
			if (filter != null && filter.Length > 0)
			{
				bool success = true;
				for (int i = 0; i < filter.Length; i++)
					if (filter[i] != null)
					{
						if (!filter[i].Unsubscribe(subscriber))
							success = false;
					}
					else
						success = false;

				return success;
			}

			return subscribers.Remove(subscriber);
		}

		internal static void OnPointerEnter(GameObject objectOnPointer, PointerEventData eventData)
		{
			for (int i = 0; i < subscribers.Count; i++)
				subscribers[i].OnPointerEnter(objectOnPointer, eventData);
		}

		internal static void OnPointerExit(GameObject objectOnPointer, PointerEventData eventData)
		{
			for (int i = 0; i < subscribers.Count; i++)
				subscribers[i].OnPointerExit(objectOnPointer, eventData);
		}

		internal static void OnPointerDown(GameObject objectOnPointer, PointerEventData eventData)
		{
			for (int i = 0; i < subscribers.Count; i++)
				subscribers[i].OnPointerDown(objectOnPointer, eventData);
		}

		internal static void OnPointerUp(GameObject objectOnPointer, PointerEventData eventData)
		{
			for (int i = 0; i < subscribers.Count; i++)
				subscribers[i].OnPointerUp(objectOnPointer, eventData);
		}

		internal static void OnPointerClick(GameObject objectOnPointer, PointerEventData eventData)
		{
			for (int i = 0; i < subscribers.Count; i++)
				subscribers[i].OnPointerClick(objectOnPointer, eventData);
		}

		/// <summary>
		/// Kept apart from the drop, draw and trace lists, so joining this manager does not
		/// subscribe to the others.
		/// </summary>
		private static List<IPointerEventsSubscriber> subscribers = new List<IPointerEventsSubscriber>();
	}

	public interface IDrawEventsSubscriber
	{
		void OnBeginDraw(GameObject drawnOnObject, PointerEventData eventData);
		void OnDraw(GameObject drawnOnObject, PointerEventData eventData);
		void OnEndDraw(GameObject drawnOnObject, PointerEventData eventData);
	}

	/// <summary>
	/// Uses the same subscription scheme, filtered by Drawable. Each of the three draw callbacks is
	/// forwarded with its arguments unchanged.
	/// </summary>
	public static class DrawEventManager
	{
		public static bool Subscribe(IDrawEventsSubscriber subscriber, params Drawable[] filter)
		{
			if (filter != null && filter.Length > 0)
			{
				bool success = true;
				for (int i = 0; i < filter.Length; i++)
					if (filter[i] != null)
					{
						if (!filter[i].Subscribe(subscriber))
							success = false;
					}
					else
						success = false;

				return success;
			}

			if (!subscribers.Contains(subscriber))
			{
				subscribers.Add(subscriber);
				return true;
			}
			else
				return false;
		}
		public static bool Unsubscribe(IDrawEventsSubscriber subscriber, params Drawable[] filter)
		{
			if (filter != null && filter.Length > 0)
			{
				bool success = true;
				for (int i = 0; i < filter.Length; i++)
					if (filter[i] != null)
					{
						if (!filter[i].Unsubscribe(subscriber))
							success = false;
					}
					else
						success = false;

				return success;
			}

			return subscribers.Remove(subscriber);
		}

		internal static void OnBeginDraw(GameObject drawnOnObject, PointerEventData eventData)
		{
			for (int i = 0; i < subscribers.Count; i++)
				subscribers[i].OnBeginDraw(drawnOnObject, eventData);
		}

		internal static void OnDraw(GameObject drawnOnObject, PointerEventData eventData)
		{
			for (int i = 0; i < subscribers.Count; i++)
				subscribers[i].OnDraw(drawnOnObject, eventData);
		}

		internal static void OnEndDraw(GameObject drawnOnObject, PointerEventData eventData)
		{
			for (int i = 0; i < subscribers.Count; i++)
				subscribers[i].OnEndDraw(drawnOnObject, eventData);
		}

		private static List<IDrawEventsSubscriber> subscribers = new List<IDrawEventsSubscriber>();
	}

	/// <summary>
	/// OnTracePointIsTraceable is the only callback here without the traced-on object. It carries
	/// just the point and a flag.
	/// </summary>
	public interface ITraceEventsSubscriber
	{
		void OnTracePointHit(GameObject tracedOnObject, GameObject tracePoint, GameObject nextExpectedTracePoint);
		void OnSuccess(GameObject tracedOnObject);
		void OnTraceGroupDone(GameObject tracedOnObject, GameObject traceGroup);
		void OnTracePointIsTraceable(GameObject tracePoint, bool traceable);
		void OnFail(GameObject tracedOnObject);
		void OnTraceEnd(GameObject tracedOnObject, Traceable.TraceEndEventCause cause);
	}

	/// <summary>
	/// Uses the same subscription scheme, filtered by Traceable.
	/// </summary>
	public static class TraceEventManager
	{
		public static bool Subscribe(ITraceEventsSubscriber subscriber, params Traceable[] filter)
		{
			if (filter != null && filter.Length > 0)
			{
				bool success = true;
				for (int i = 0; i < filter.Length; i++)
					if (filter[i] != null)
					{
						if (!filter[i].Subscribe(subscriber))
							success = false;
					}
					else
						success = false;

				return success;
			}

			if (!subscribers.Contains(subscriber))
			{
				subscribers.Add(subscriber);
				return true;
			}
			else
				return false;
		}
		public static bool Unsubscribe(ITraceEventsSubscriber subscriber, params Traceable[] filter)
		{
			if (filter != null && filter.Length > 0)
			{
				bool success = true;
				for (int i = 0; i < filter.Length; i++)
					if (filter[i] != null)
					{
						if (!filter[i].Unsubscribe(subscriber))
							success = false;
					}
					else
						success = false;

				return success;
			}

			return subscribers.Remove(subscriber);
		}

		/// <summary>
		/// nextExpectedTracePoint is passed through as received. The manager does not compute it.
		/// </summary>
		internal static void OnTracePointHit(GameObject tracedOnObject, GameObject tracePoint, GameObject nextExpectedTracePoint)
		{
			for (int i = 0; i < subscribers.Count; i++)
				subscribers[i].OnTracePointHit(tracedOnObject, tracePoint, nextExpectedTracePoint);
		}

		internal static void OnSuccess(GameObject tracedOnObject)
		{
			for (int i = 0; i < subscribers.Count; i++)
				subscribers[i].OnSuccess(tracedOnObject);
		}

		internal static void OnTraceGroupDone(GameObject tracedOnObject, GameObject traceGroup)
		{
			for (int i = 0; i < subscribers.Count; i++)
				subscribers[i].OnTraceGroupDone(tracedOnObject, traceGroup);
		}

		internal static void OnTracePointIsTraceable(GameObject tracePoint, bool traceable)
		{
			for (int i = 0; i < subscribers.Count; i++)
				subscribers[i].OnTracePointIsTraceable(tracePoint, traceable);
		}

		internal static void OnFail(GameObject tracedOnObject)
		{
			for (int i = 0; i < subscribers.Count; i++)
				subscribers[i].OnFail(tracedOnObject);
		}

		/// <summary>
		/// The cause value is handed to each listener unchanged.
		/// </summary>
		internal static void OnTraceEnd(GameObject tracedOnObject, Traceable.TraceEndEventCause cause)
		{
			for (int i = 0; i < subscribers.Count; i++)
				subscribers[i].OnTraceEnd(tracedOnObject, cause);
		}

		/// <summary>
		/// Shared by every caller of this static class, so one registration receives trace events
		/// raised from any source.
		/// </summary>
		private static List<ITraceEventsSubscriber> subscribers = new List<ITraceEventsSubscriber>();
	}
}
