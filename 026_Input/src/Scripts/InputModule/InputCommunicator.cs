using UnityEngine;
using UnityEngine.EventSystems;
using System;
using GaldeVio;

namespace InputModule
{
	/// <summary>
	/// Marking one of the linked scripts as Singleton will automatically find or create
	/// an instance of this script once it is needed (Lazy Instantiation).
	/// That is why the script does not need to be placed in the scene manually.
	/// </summary>
	[AddComponentMenu("")]
	internal class InputCommunicator : MonoBehaviour, IComChannelListener, IDragEventsSubscriber, IDroppedOnEventsSubscriber, IPointerEventsSubscriber, IDrawEventsSubscriber, ITraceEventsSubscriber
	{
		/// <summary>
		/// Tha singleton instance of this script.
		/// Use static method GetInputCommunicator to gain access to this.
		/// </summary>
		private static InputCommunicator InputCommunicatorSingleton;

		/// <summary>
		/// Gets the input communicator. Creates one if there is none yet in the scene.
		/// </summary>
		/// <returns>The input communicator.</returns>
		[RuntimeInitializeOnLoadMethod]
		public static InputCommunicator GetInputCommunicator()
		{
			if (InputCommunicatorSingleton == null)
			{
				GameObject go = new GameObject("_InputCommunicator");
				go.hideFlags = HideFlags.HideAndDontSave;
				InputCommunicatorSingleton = go.AddComponent(typeof(InputCommunicator)) as InputCommunicator;
			}

			return InputCommunicatorSingleton;
		}
		#region Private Declarations
		/// <summary>
		/// The name the InputCommunicator will have.
		/// </summary>
		private const String CommunicationUser = "Input";

		/// <summary>
		/// The name of the master channel.
		/// </summary>
		private const String AudioMasterChannelName = "InputEvents";

		/// <summary>
		/// The input communication user.
		/// </summary>
		private ComUser comUser = null;

		/// <summary>
		/// The transmitting channel.
		/// </summary>
		private ComChannel comChannel = null;
		#endregion

		#region INTERNAL COM MESSAGES HANDLING
		/// <summary>
		/// Handles incomming non-tagged messages.
		/// </summary>
		/// <param name="channel">Channel the message is sent though.</param>
		/// <param name="sender">User that sent the message.</param>
		/// <param name="messageID">Tag for the message.</param>
		/// <param name="args">Passed parameters.</param>
		void IComChannelListener.OnComMessageReceived(ComChannel channel, ComUser sender, int messageID, object[] args)
		{
		}

		/// <summary>
		/// Handle Tagged messages.
		/// </summary>
		/// <param name="channel">Channel.</param>
		/// <param name="sender">Sender.</param>
		/// <param name="messageName">Message name.</param>
		/// <param name="args">Arguments.</param>
		void IComChannelListener.OnComMessageReceived(ComChannel channel, ComUser sender, string messageName, object[] args)
		{
		}
		#endregion

		#region DRAG EVENTS
		void IDragEventsSubscriber.OnBeginDrag(GameObject draggedObject, PointerEventData eventData)
		{
			BroadcastEvent(InputEventType.BeginDrag, new object[] { draggedObject, eventData });
		}

		void IDragEventsSubscriber.OnDrag(GameObject draggedObject, PointerEventData eventData)
		{
			BroadcastEvent(InputEventType.Drag, new object[] { draggedObject, eventData });
		}

		void IDragEventsSubscriber.OnEndDrag(GameObject draggedObject, GameObject droppedOnObject, PointerEventData eventData)
		{
			BroadcastEvent(InputEventType.EndDrag, new object[] { draggedObject, droppedOnObject, eventData });
		}

		void IDragEventsSubscriber.OnHoverEnter(GameObject hovering, GameObject hoveredOver)
		{
		}

		void IDragEventsSubscriber.OnHoverExit(GameObject hovering, GameObject hoveredOver)
		{
		}
		#endregion

		#region DROP EVENTS
		void IDroppedOnEventsSubscriber.OnDroppedOn(GameObject dropped, GameObject droppedOn)
		{
			BroadcastEvent(InputEventType.Drop, new object[] { dropped, droppedOn });
		}

		void IDroppedOnEventsSubscriber.OnLiftedFrom(GameObject lifted, GameObject liftedFrom)
		{
			BroadcastEvent(InputEventType.Lift, new object[] { lifted, liftedFrom });
		}

		void IDroppedOnEventsSubscriber.OnHoverEnter(GameObject hovering, GameObject hoveredOver)
		{
			BroadcastEvent(InputEventType.HoverEnter, new object[] { hovering, hoveredOver });
		}

		void IDroppedOnEventsSubscriber.OnHoverExit(GameObject hovering, GameObject hoveredOver)
		{
			BroadcastEvent(InputEventType.HoverExit, new object[] { hovering, hoveredOver });
		}
		#endregion

		#region POINTER EVENTS
		void IPointerEventsSubscriber.OnPointerEnter(GameObject objectOnPointer, PointerEventData eventData)
		{
			BroadcastEvent(InputEventType.PointerEnter, new object[] { objectOnPointer, eventData });
		}

		void IPointerEventsSubscriber.OnPointerExit(GameObject objectOnPointer, PointerEventData eventData)
		{
			BroadcastEvent(InputEventType.PointerExit, new object[] { objectOnPointer, eventData });
		}

		void IPointerEventsSubscriber.OnPointerDown(GameObject objectOnPointer, PointerEventData eventData)
		{
			BroadcastEvent(InputEventType.PointerDown, new object[] { objectOnPointer, eventData });
		}

		void IPointerEventsSubscriber.OnPointerUp(GameObject objectOnPointer, PointerEventData eventData)
		{
			BroadcastEvent(InputEventType.PointerUp, new object[] { objectOnPointer, eventData });
		}

		void IPointerEventsSubscriber.OnPointerClick(GameObject objectOnPointer, PointerEventData eventData)
		{
			BroadcastEvent(InputEventType.PointerClick, new object[] { objectOnPointer, eventData });
		}
		#endregion

		#region DRAW EVENTS
		void IDrawEventsSubscriber.OnBeginDraw(GameObject drawnOnObject, PointerEventData eventData)
		{
			BroadcastEvent(InputEventType.BeginDraw, new object[] { drawnOnObject, eventData });
		}

		void IDrawEventsSubscriber.OnDraw(GameObject drawnOnObject, PointerEventData eventData)
		{
			BroadcastEvent(InputEventType.Draw, new object[] { drawnOnObject, eventData });
		}

		void IDrawEventsSubscriber.OnEndDraw(GameObject drawnOnObject, PointerEventData eventData)
		{
			BroadcastEvent(InputEventType.EndDraw, new object[] { drawnOnObject, eventData });
		}
		#endregion

		#region TRACE EVENTS
		void ITraceEventsSubscriber.OnTracePointHit(GameObject tracedOnObject, GameObject tracePoint, GameObject nextExpectedTracePoint)
		{
			BroadcastEvent(InputEventType.TracePointHit, new object[] { tracedOnObject, tracePoint, nextExpectedTracePoint });
		}

		void ITraceEventsSubscriber.OnSuccess(GameObject tracedOnObject)
		{
			BroadcastEvent(InputEventType.TraceSuccess, new object[] { tracedOnObject });
		}

		void ITraceEventsSubscriber.OnTraceGroupDone(GameObject tracedOnObject, GameObject traceGroup)
		{
			BroadcastEvent(InputEventType.TraceGroupDone, new object[] { tracedOnObject, traceGroup });
		}

		void ITraceEventsSubscriber.OnTracePointIsTraceable(GameObject tracePoint, bool traceable)
		{
		}

		void ITraceEventsSubscriber.OnFail(GameObject tracedOnObject)
		{
			BroadcastEvent(InputEventType.TraceFail, new object[] { tracedOnObject });
		}

		void ITraceEventsSubscriber.OnTraceEnd(GameObject tracedOnObject, Traceable.TraceEndEventCause cause)
		{
			BroadcastEvent(InputEventType.TraceEnd, new object[] { tracedOnObject, cause });
		}
		#endregion

		#region PRIVATE MEMBERS
		/// <summary>
		/// Called on start.
		/// </summary>
		private void OnEnable()
		{
			// Create the communication structures, if not done so before.
			InitializeCommunication();

			// Subscribe to input events.
			SubscribeToEvents();
		}

		/// <summary>
		/// Called when finishing this object.
		/// </summary>
		private void OnDisable()
		{
			// Unsubscribe from input events.
			UnsubscribeFromEvents();

			// Finalize all communication processes.
			FinalizeCommunication();
		}

		/// <summary>
		/// Cleans it all upp, upon destruction.
		/// </summary>
		private void OnDestroy()
		{
			if (InputCommunicatorSingleton == this)
				InputCommunicatorSingleton = null;
		}

		/// <summary>
		/// Publishes an event.
		/// </summary>
		/// <param name="eventType">The event type.</param>
		/// <param name="args">The arguments to publish with the event.</param>
		private void BroadcastEvent(InputEventType eventType, params object[] args)
		{
			if (comUser == null || comChannel == null)
			{
				InitializeCommunication();
			}

			comChannel.Broadcast(comUser, (int) eventType, args);
		}

		/// <summary>
		/// Initializes the communication.
		/// </summary>
		private void InitializeCommunication()
		{
			if (comUser == null)
				comUser = Communicator.RegisterUser(CommunicationUser, this);

            if (comChannel == null)
            	comChannel = Communicator.FindOrCreateChannel(AudioMasterChannelName);

			if (comUser != null && comChannel != null)
				Communicator.ListenToChannel(comUser, comChannel);
		}

		/// <summary>
		/// Subscribes to events.
		/// </summary>
		private void SubscribeToEvents()
		{
			DragEventManager.Subscribe(this);
			DropEventManager.Subscribe(this);
			PointerEventManager.Subscribe(this);
			DrawEventManager.Subscribe(this);
			TraceEventManager.Subscribe(this);
		}

		/// <summary>
		/// Finalizes the communication.
		/// </summary>
		private void FinalizeCommunication()
		{
			if (comChannel != null)
			{
				Communicator.UnlistenToChannel(comUser, comChannel);
				comChannel = null;
			}
			if (comUser != null)
			{
				Communicator.UnregisterUser(comUser);
					comUser = null;
			}
		}

		/// <summary>
		/// Unsubscribe from events.
		/// </summary>
		private void UnsubscribeFromEvents()
		{
			DragEventManager.Unsubscribe(this);
			DropEventManager.Unsubscribe(this);
			PointerEventManager.Unsubscribe(this);
			DrawEventManager.Unsubscribe(this);
			TraceEventManager.Unsubscribe(this);
		}
		#endregion
	}
}
