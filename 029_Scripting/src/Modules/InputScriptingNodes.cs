using CalmScript;
using UnityEngine;
using System;

using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace InputModule.ScriptingNodes
{
	#region Events
	/// <summary>
	/// <c>ScriptEvent</c> for when a pointer is pressed on an object.
	/// </summary>
	[ScriptNode("Events/Input/Pointer Down Event", "An event that occurs when the pointer is pressed on an object.", Flags = ScriptNode.NodeFlags.HideMainInspector)]
	sealed class PointerDownScriptEvent: PointerScriptEvent
	{

	}

	/// <summary>
	/// <c>ScriptEvent</c> for when a pointer is released on an object.
	/// </summary>
	[ScriptNode("Events/Input/Pointer Up Event", "An event that occurs when the pointer is released on an object.", Flags = ScriptNode.NodeFlags.HideMainInspector)]
	sealed class PointerUpScriptEvent: PointerScriptEvent
	{

	}

	/// <summary>
	/// <c>ScriptEvent</c> for when a pointer is pressed and released on the same object.
	/// </summary>
	[ScriptNode("Events/Input/Pointer Click Event", "An event that occurs when the pointer is pressed and released on the same object.", Flags = ScriptNode.NodeFlags.HideMainInspector)]
	sealed class PointerClickScriptEvent: PointerScriptEvent
	{

	}

	/// <summary>
	/// <c>ScriptEvent</c> for when a pointer enters an object.
	/// </summary>
	[ScriptNode("Events/Input/Pointer Enter Event", "An event that occurs when the pointer enters an object.", Flags = ScriptNode.NodeFlags.HideMainInspector)]
	sealed class PointerEnterScriptEvent: PointerScriptEvent
	{

	}

	/// <summary>
	/// <c>ScriptEvent</c> for when a pointer exits an object.
	/// </summary>
	[ScriptNode("Events/Input/Pointer Exit Event", "An event that occurs when the pointer exits an object.", Flags = ScriptNode.NodeFlags.HideMainInspector)]
	sealed class PointerExitScriptEvent: PointerScriptEvent
	{

	}

	/// <summary>
	/// <c>ScriptEvent</c> for when a pointer event happens.
	/// </summary>
	abstract class PointerScriptEvent: ScriptEvent
	{
		/// <summary>
		/// Invokes the event.
		/// </summary>
		/// <param name="objectOnPointer">The object that the pointer was on.</param>
		/// <param name="eventData">The pointer event that triggered the event.</param>
		internal void Invoke(GameObject objectOnPointer, PointerEventData eventData)
		{
			this.objectOnPointer.Value = objectOnPointer;
			this.eventData.Value = eventData;
			OnEventOccured();
		}

		/// <summary>
		/// The object that the pointer was on.
		/// </summary>
		[ScriptPort("objectOnPointer", "The object that the pointer was on.")]
		OutputPort<GameObject> objectOnPointer = new OutputPort<GameObject>();
		
		/// <summary>
		/// The event data of the pointer event.
		/// </summary>
		[ScriptPort("eventData", "The event data of the pointer event.")]
		OutputPort<PointerEventData> eventData = new OutputPort<PointerEventData>();

		protected new bool OnEventOccured()
		{
			return base.OnEventOccured();
		}
	}

	/// <summary>
	/// <c>ScriptEvent</c> for when an object begins to be dragged.
	/// </summary>
	[ScriptNode("Events/Input/Begin Drag Event", "An event that occurs when an object has begun being dragged.", Flags = ScriptNode.NodeFlags.HideMainInspector)]
	sealed class BeginDragScriptEvent: ScriptEvent
	{
		/// <summary>
		/// Invokes the event.
		/// </summary>
		/// <param name="draggedObject">The object that drag was begun on.</param>
		/// <param name="eventData">The pointer event that triggered the event.</param>
		internal void Invoke(GameObject draggedObject, PointerEventData eventData)
		{
			this.draggedObject.Value = draggedObject;
			this.eventData.Value = eventData;
			OnEventOccured();
		}

		/// <summary>
		/// The object that drag was begun on.
		/// </summary>
		[ScriptPort("draggedObject", "The object that drag was begun on.")]
		OutputPort<GameObject> draggedObject = new OutputPort<GameObject>();
		
		/// <summary>
		/// The event data of the begin drag event.
		/// </summary>
		[ScriptPort("eventData", "The event data of the begin drag event.")]
		OutputPort<PointerEventData> eventData = new OutputPort<PointerEventData>();
	}

	/// <summary>
	/// <c>ScriptEvent</c> for when an object has stopped being dragged.
	/// </summary>
	[ScriptNode("Events/Input/End Drag Event", "An event that occurs when an object has stopped being dragged.", Flags = ScriptNode.NodeFlags.HideMainInspector)]
	sealed class EndDragScriptEvent: ScriptEvent
	{
		/// <summary>
		/// Invokes the event.
		/// </summary>
		/// <param name="draggedObject">The object that drag was ended on.</param>
		/// <param name="droppedOnObject">The object that the dragged object was dropped on, if any. Otherwise null.</param>
		/// <param name="eventData">The pointer event that triggered the event.</param>
		internal void Invoke(GameObject draggedObject, GameObject droppedOnObject, PointerEventData eventData)
		{
			this.draggedObject.Value = draggedObject;
			this.droppedOnObject.Value = droppedOnObject;
			this.eventData.Value = eventData;
			OnEventOccured();
		}

		/// <summary>
		/// The object that drag was ended on.
		/// </summary>
		[ScriptPort("draggedObject", "The object that drag was ended on.")]
		OutputPort<GameObject> draggedObject = new OutputPort<GameObject>();
		
		/// <summary>
		/// The object that the dragged object was dropped on, if any. Null otherwise.
		/// </summary>
		[ScriptPort("droppedOnObject", "The object that the dragged object was dropped on, if any. Null otherwise.")]
		OutputPort<GameObject> droppedOnObject = new OutputPort<GameObject>();
		
		/// <summary>
		/// The event data of the end drag event.
		/// </summary>
		[ScriptPort("eventData", "The event data of the end drag event.")]
		OutputPort<PointerEventData> eventData = new OutputPort<PointerEventData>();
	}

	/// <summary>
	/// <c>ScriptEvent</c> for when an object is being dragged.
	/// </summary>
	[ScriptNode("Events/Input/Drag Event", "An event that occurs when an object is being dragged.", Flags = ScriptNode.NodeFlags.HideMainInspector)]
	sealed class DragScriptEvent: ScriptEvent
	{
		/// <summary>
		/// Invokes the event.
		/// </summary>
		/// <param name="draggedObject">The object that is dragged.</param>
		/// <param name="eventData">The pointer event that triggered the event.</param>
		internal void Invoke(GameObject draggedObject, PointerEventData eventData)
		{
			this.draggedObject.Value = draggedObject;
			this.eventData.Value = eventData;
			OnEventOccured();
		}

		/// <summary>
		/// The object that is dragged.
		/// </summary>
		[ScriptPort("draggedObject", "The object that is dragged.")]
		OutputPort<GameObject> draggedObject = new OutputPort<GameObject>();
		
		/// <summary>
		/// The event data of the drag event.
		/// </summary>
		[ScriptPort("eventData", "The event data of the drag event.")]
		OutputPort<PointerEventData> eventData = new OutputPort<PointerEventData>();
	}

	/// <summary>
	/// <c>ScriptEvent</c> for when an object has something dropped on it.
	/// </summary>
	[ScriptNode("Events/Input/Dropped On Event", "An event that occurs when an object has something dropped on it.", Flags = ScriptNode.NodeFlags.HideMainInspector)]
	sealed class DroppedOnScriptEvent: ScriptEvent
	{
		/// <summary>
		/// Invokes the event.
		/// </summary>
		/// <param name="dropped">The object that was dropped.</param>
		/// <param name="droppedOn">The object that the dropped object was dropped on.</param>
		internal void Invoke(GameObject dropped, GameObject droppedOn)
		{
			this.dropped.Value = dropped;
			this.droppedOn.Value = droppedOn;
			OnEventOccured();
		}

		/// <summary>
		/// The object that was dropped.
		/// </summary>
		[ScriptPort("dropped", "The object that was dropped.")]
		OutputPort<GameObject> dropped = new OutputPort<GameObject>();
		
		/// <summary>
		/// The object that the dropped object was dropped on.
		/// </summary>
		[ScriptPort("droppedOn", "The object that the dropped object was dropped on.")]
		OutputPort<GameObject> droppedOn = new OutputPort<GameObject>();
	}

	/// <summary>
	/// <c>ScriptEvent</c> for when an object is lifted from something.
	/// </summary>
	[ScriptNode("Events/Input/Lifted From Event", "An event that occurs when an object has something lifted from it.", Flags = ScriptNode.NodeFlags.HideMainInspector)]
	sealed class LiftedFromScriptEvent: ScriptEvent
	{
		/// <summary>
		/// Invokes the event.
		/// </summary>
		/// <param name="lifted">The object that was lifted.</param>
		/// <param name="liftedFrom">The object that the lifted object was lifted from.</param>
		internal void Invoke(GameObject lifted, GameObject liftedFrom)
		{
			this.lifted.Value = lifted;
			this.liftedFrom.Value = liftedFrom;
			OnEventOccured();
		}

		/// <summary>
		/// The object that was lifted.
		/// </summary>
		[ScriptPort("lifted", "The object that was lifted.")]
		OutputPort<GameObject> lifted = new OutputPort<GameObject>();
		
		/// <summary>
		/// The object that the lifted object was lifted from.
		/// </summary>
		[ScriptPort("liftedFrom", "The object that the lifted object was lifted from.")]
		OutputPort<GameObject> liftedFrom = new OutputPort<GameObject>();
	}

	/// <summary>
	/// <c>ScriptEvent</c> for when an object starts to hover over another.
	/// </summary>
	[ScriptNode("Events/Input/Hover Enter Event", "An event that occurs when an object starts to hover over another.", Flags = ScriptNode.NodeFlags.HideMainInspector)]
	sealed class HoverEnterScriptEvent: ScriptEvent
	{
		/// <summary>
		/// Invokes the event.
		/// </summary>
		/// <param name="hovering">The object that started to hover.</param>
		/// <param name="hoveredOver">The object the hovering object is hovering over.</param>
		internal void Invoke(GameObject hovering, GameObject hoveredOver)
		{
			this.hovering.Value = hovering;
			this.hoveredOver.Value = hoveredOver;
			OnEventOccured();
		}

		/// <summary>
		/// The object that started to hover.
		/// </summary>
		[ScriptPort("hovering", "The object that started to hover.")]
		OutputPort<GameObject> hovering = new OutputPort<GameObject>();
		
		/// <summary>
		/// The object the hovering object is hovering over.
		/// </summary>
		[ScriptPort("hoveredOver", "The object the hovering object is hovering over.")]
		OutputPort<GameObject> hoveredOver = new OutputPort<GameObject>();
	}

	/// <summary>
	/// <c>ScriptEvent</c> for when an object no longer hovers over another.
	/// </summary>
	[ScriptNode("Events/Input/Hover Exit Event", "An event that occurs when an object no longer hovers over another.", Flags = ScriptNode.NodeFlags.HideMainInspector)]
	sealed class HoverExitScriptEvent: ScriptEvent
	{
		/// <summary>
		/// Invokes the event.
		/// </summary>
		/// <param name="hovering">The object that is no longer hovering.</param>
		/// <param name="hoveredOver">The object that the hovering object was hovering over.</param>
		internal void Invoke(GameObject hovering, GameObject hoveredOver)
		{
			this.hovering.Value = hovering;
			this.hoveredOver.Value = hoveredOver;
			OnEventOccured();
		}

		/// <summary>
		/// The object that is no longer hovering.
		/// </summary>
		[ScriptPort("hovering", "The object that is no longer hovering.")]
		OutputPort<GameObject> hovering = new OutputPort<GameObject>();
		
		/// <summary>
		/// The object that the hovering object was hovering over.
		/// </summary>
		[ScriptPort("hoveredOver", "The object that the hovering object was hovering over.")]
		OutputPort<GameObject> hoveredOver = new OutputPort<GameObject>();
	}

	/// <summary>
	/// <c>ScriptEvent</c> for when an object has begun being drawn on.
	/// </summary>
	[ScriptNode("Events/Input/Begin Draw Event", "An event that occurs when an object has begun being drawn on.", Flags = ScriptNode.NodeFlags.HideMainInspector)]
	sealed class BeginDrawScriptEvent: ScriptEvent
	{
		/// <summary>
		/// Invokes the event.
		/// </summary>
		/// <param name="drawnOnObject">The object that drawing was begun on.</param>
		/// <param name="eventData">The pointer event that triggered the event.</param>
		internal void Invoke(GameObject drawnOnObject, PointerEventData eventData)
		{
			this.drawnOnObject.Value = drawnOnObject;
			this.eventData.Value = eventData;
			OnEventOccured();
		}

		/// <summary>
		/// The object that drawing was begun on.
		/// </summary>
		[ScriptPort("drawnOnObject", "The object that drawing was begun on.")]
		OutputPort<GameObject> drawnOnObject = new OutputPort<GameObject>();
		
		/// <summary>
		/// The event data of the begin draw event.
		/// </summary>
		[ScriptPort("eventData", "The event data of the begin draw event.")]
		OutputPort<PointerEventData> eventData = new OutputPort<PointerEventData>();
	}

	/// <summary>
	/// <c>ScriptEvent</c> for when drawing on an object has ended.
	/// </summary>
	[ScriptNode("Events/Input/End Draw Event", "An event that occurs when an object has stopped being drawn on.", Flags = ScriptNode.NodeFlags.HideMainInspector)]
	sealed class EndDrawScriptEvent: ScriptEvent
	{
		/// <summary>
		/// Invokes the event.
		/// </summary>
		/// <param name="drawnOnObject">The object that drawing was ended on.</param>
		/// <param name="eventData">The pointer event that triggered the event.</param>
		internal void Invoke(GameObject drawnOnObject, PointerEventData eventData)
		{
			this.drawnOnObject.Value = drawnOnObject;
			this.eventData.Value = eventData;
			OnEventOccured();
		}

		/// <summary>
		/// The object that drawing was ended on.
		/// </summary>
		[ScriptPort("drawnOnObject", "The object that drawing was ended on.")]
		OutputPort<GameObject> drawnOnObject = new OutputPort<GameObject>();
		
		/// <summary>
		/// The event data of the end draw event.
		/// </summary>
		[ScriptPort("eventData", "The event data of the end draw event.")]
		OutputPort<PointerEventData> eventData = new OutputPort<PointerEventData>();
	}

	/// <summary>
	/// <c>ScriptEvent</c> for when an object is being drawn on.
	/// </summary>
	[ScriptNode("Events/Input/Draw Event", "An event that occurs when an object is being drawn on.", Flags = ScriptNode.NodeFlags.HideMainInspector)]
	sealed class DrawScriptEvent: ScriptEvent
	{
		/// <summary>
		/// Invokes the event.
		/// </summary>
		/// <param name="drawnOnObject">The object that is being drawn on.</param>
		/// <param name="eventData">The pointer event that triggered the event.</param>
		internal void Invoke(GameObject drawnOnObject, PointerEventData eventData)
		{
			this.drawnOnObject.Value = drawnOnObject;
			this.eventData.Value = eventData;
			OnEventOccured();
		}

		/// <summary>
		/// The object that is being drawn on.
		/// </summary>
		[ScriptPort("drawnOnObject", "The object that is being drawn on.")]
		OutputPort<GameObject> drawnOnObject = new OutputPort<GameObject>();
		
		/// <summary>
		/// The event data of the draw event.
		/// </summary>
		[ScriptPort("eventData", "The event data of the draw event.")]
		OutputPort<PointerEventData> eventData = new OutputPort<PointerEventData>();
	}

	/// <summary>
	/// <c>ScriptEvent</c> for when a trace point has been traced.
	/// </summary>
	[ScriptNode("Events/Input/Trace Point Hit Event", "An event that occurs when a trace point has been traced.", Flags = ScriptNode.NodeFlags.HideMainInspector)]
	sealed class TracePointHitScriptEvent: ScriptEvent
	{
		/// <summary>
		/// Invokes the event.
		/// </summary>
		/// <param name="tracedOnObject">The object that is being traced on.</param>
		/// <param name="tracePoint">The trace point that was traced.</param>
		/// <param name="nextExpectedTracePoint">The trace point that is expected to be traced next, if any. Otherwise null.</param>
		internal void Invoke(GameObject tracedOnObject, GameObject tracePoint, GameObject nextExpectedTracePoint)
		{
			this.tracedOnObject.Value = tracedOnObject;
			this.tracePoint.Value = tracePoint;
			this.nextExpectedTracePoint.Value = nextExpectedTracePoint;
			OnEventOccured();
		}

		/// <summary>
		/// The object that is being traced on.
		/// </summary>
		[ScriptPort("tracedOnObject", "The object that is being traced on.")]
		OutputPort<GameObject> tracedOnObject = new OutputPort<GameObject>();
		
		/// <summary>
		/// The trace point that was traced.
		/// </summary>
		[ScriptPort("tracePoint", "The trace point that was traced.")]
		OutputPort<GameObject> tracePoint = new OutputPort<GameObject>();
		
		/// <summary>
		/// The trace point that is expected to be traced next, if any. Otherwise null.
		/// </summary>
		[ScriptPort("nextExpectedTracePoint", "The trace point that is expected to be traced next, if any. Otherwise null.")]
		OutputPort<GameObject> nextExpectedTracePoint = new OutputPort<GameObject>();
	}

	/// <summary>
	/// <c>ScriptEvent</c> for when a trace group has been successfully traced.
	/// </summary>
	[ScriptNode("Events/Input/Trace Group Done Event", "An event that occurs when all the trace points in a trace group have been traced.", Flags = ScriptNode.NodeFlags.HideMainInspector)]
	sealed class TraceGroupDoneScriptEvent: ScriptEvent
	{
		/// <summary>
		/// Invokes the event.
		/// </summary>
		/// <param name="tracedOnObject">The object that is being traced on.</param>
		/// <param name="traceGroup">The trace group that was successfully traced.</param>
		internal void Invoke(GameObject tracedOnObject, GameObject traceGroup)
		{
			this.tracedOnObject.Value = tracedOnObject;
			this.traceGroup.Value = traceGroup;
			OnEventOccured();
		}

		/// <summary>
		/// The object that is being traced on.
		/// </summary>
		[ScriptPort("tracedOnObject", "The object that is being traced on.")]
		OutputPort<GameObject> tracedOnObject = new OutputPort<GameObject>();
		
		/// <summary>
		/// The trace group that was successfully traced.
		/// </summary>
		[ScriptPort("traceGroup", "The trace group that was successfully traced.")]
		OutputPort<GameObject> traceGroup = new OutputPort<GameObject>();
	}

	/// <summary>
	/// <c>ScriptEvent</c> for when a trace has been completed, but not successfully.
	/// </summary>
	[ScriptNode("Events/Input/Trace Fail Event", "An event that occurs when a trace has been completed, but not successfully.", Flags = ScriptNode.NodeFlags.HideMainInspector)]
	sealed class TraceFailScriptEvent: ScriptEvent
	{
		/// <summary>
		/// Invokes the event.
		/// </summary>
		/// <param name="tracedOnObject">The object that is being traced on.</param>
		internal void Invoke(GameObject tracedOnObject)
		{
			this.tracedOnObject.Value = tracedOnObject;
			OnEventOccured();
		}

		/// <summary>
		/// The object that is being traced on.
		/// </summary>
		[ScriptPort("tracedOnObject", "The object that is being traced on.")]
		OutputPort<GameObject> tracedOnObject = new OutputPort<GameObject>();
	}

	/// <summary>
	/// <c>ScriptEvent</c> for when a trace has successfully been completed.
	/// </summary>
	[ScriptNode("Events/Input/Trace Success Event", "An event that occurs when a trace has successfully been completed.", Flags = ScriptNode.NodeFlags.HideMainInspector)]
	sealed class TraceSuccessScriptEvent: ScriptEvent
	{
		/// <summary>
		/// Invokes the event.
		/// </summary>
		/// <param name="tracedOnObject">The object that is being traced on.</param>
		internal void Invoke(GameObject tracedOnObject)
		{
			this.tracedOnObject.Value = tracedOnObject;
			OnEventOccured();
		}

		/// <summary>
		/// The object that is being traced on.
		/// </summary>
		[ScriptPort("tracedOnObject", "The object that is being traced on.")]
		OutputPort<GameObject> tracedOnObject = new OutputPort<GameObject>();
	}
	
	/// <summary>
	/// <c>ScriptEvent</c> for when a trace point's "is traceable" status has been updated.
	/// </summary>
	[ScriptNode("Events/Input/Trace Point Is Traceble Event", "An event that occurs when a trace point's \"is traceable\" status has been updated.", Flags = ScriptNode.NodeFlags.HideMainInspector)]
	sealed class TracePointIsTraceableScriptEvent: ScriptEvent
	{
		/// <summary>
		/// Invokes the event.
		/// </summary>
		/// <param name="tracePoint">The trace point that "is traceable" was updated on.</param>
		/// <param name="traceable">The "is traceable" status that was set.</param>
		internal void Invoke(GameObject tracePoint, bool traceable)
		{
			this.tracePoint.Value = tracePoint;
			this.traceable.Value = traceable;
			OnEventOccured();
		}

		/// <summary>
		/// The trace point that "is traceable" was updated on.
		/// </summary>
		[ScriptPort("tracePoint", "The trace point that \"is traceable\" was updated on.")]
		OutputPort<GameObject> tracePoint = new OutputPort<GameObject>();
		
		/// <summary>
		/// The "is traceable" status that was set.
		/// </summary>
		[ScriptPort("traceable", "The \"is traceable\" status that was set.")]
		OutputPort<bool> traceable = new OutputPort<bool>();
	}

	/// <summary>
	/// <c>ScriptEvent</c> for when the ongoing tracing has been ended, either by pointer release or by internal logic.
	/// </summary>
	[ScriptNode("Events/Input/Trace End Event", "An event that occurs when the ongoing tracing has been ended, either by pointer release or by internal logic.", Flags = ScriptNode.NodeFlags.HideMainInspector)]
	sealed class TraceEndScriptEvent: ScriptEvent
	{
		/// <summary>
		/// Invokes the event.
		/// </summary>
		/// <param name="tracedOnObject">The object that is being traced on.</param>
		/// <param name="cause">The action that triggered the trace end event.</param>
		internal void Invoke(GameObject tracedOnObject, Traceable.TraceEndEventCause cause)
		{
			this.tracedOnObject.Value = tracedOnObject;
			this.cause.Value = cause;
			OnEventOccured();
		}

		/// <summary>
		/// The object that is being traced on.
		/// </summary>
		[ScriptPort("tracedOnObject", "The object that is being traced on.")]
		OutputPort<GameObject> tracedOnObject = new OutputPort<GameObject>();
		
		/// <summary>
		/// The action that triggered the trace end event.
		/// </summary>
		[ScriptPort("cause", "The action that triggered the trace end event.")]
		OutputPort<Traceable.TraceEndEventCause> cause = new OutputPort<Traceable.TraceEndEventCause>();
	}
	#endregion
}

namespace InputModule.ScriptingNodes.Actions
{
	#region Actions
	/// <summary>
	/// <c>ScriptAction</c> that refreshes the given Traceable.
	/// </summary>
	[ScriptNode("Actions/Input/Refresh Traceable", "Makes the Traceable recollect all its TraceGroups and TracePoints.")]
	sealed class TraceableRefreshScriptAction: ScriptAction
	{
		protected override void OnExecuted()
		{
			GameObject gameObject = traceable.GetValue();

			if (gameObject != null)
			{
				Traceable traceableComponent = gameObject.GetComponent<Traceable>();

				if (traceableComponent != null)
				{
					traceableComponent.Refresh();
				}
				else
				{
					LogError("No Traceable component found on GameObject!");
				}
			}
			else
			{
				LogError("No Traceable GameObject set!");
			}

			SetAsDone();
		}

		/// <summary>
		/// The game object to refresh.
		/// </summary>
		[ScriptPort("traceable", "The game object to refresh.")]
		InputPort<GameObject> traceable = new InputPort<GameObject>();
	}
	
	/// <summary>
	/// <c>ScriptAction</c> for getting an input component object's original rotation.
	/// </summary>
	[ScriptNode("Actions/Input/Get Original Rotation", "Gets the original world rotation of an input component object.")]
	sealed class InputComponentGetOriginalRotationScriptAction: ScriptAction
	{
		protected override void OnExecuted()
		{
			InputComponent inputComponent = inputObject.GetValue().GetComponent<InputComponent>();

			if (inputComponent != null)
			{
				originalRotation.Value = inputComponent.OriginalRotation;
			}
			else
			{
				originalRotation.Value = Quaternion.identity;
			}

			SetAsDone();
		}

		/// <summary>
		/// The game object to get the original world rotation from.
		/// </summary>
		[ScriptPort("inputObject", "The game object to get the original world rotation from.")]
		InputPort<GameObject> inputObject = new InputPort<GameObject>();
		
		/// <summary>
		/// The input object's original world rotation.
		/// </summary>
		[ScriptPort("originalRotation", "The input object's original world rotation.")]
		OutputPort<Quaternion> originalRotation = new OutputPort<Quaternion>();
	}

	/// <summary>
	/// <c>ScriptAction</c> for setting an input component object's original rotation.
	/// </summary>
	[ScriptNode("Actions/Input/Set Original Rotation", "Sets the original world rotation of an input component object to the given rotation.")]
	sealed class InputComponentSetOriginalRotationScriptAction: ScriptAction
	{
		protected override void OnExecuted()
		{
			InputComponent[] inputComponents = inputObject.GetValue().GetComponents<InputComponent>();
			if (inputComponents != null)
			{
				foreach (InputComponent component in inputComponents)
				{
					component.OriginalRotation = (Quaternion)this.originalRotation;
				}
			}
			SetAsDone();
		}

		/// <summary>
		/// The game object to set the original world rotation on.
		/// </summary>
		[ScriptPort("inputObject", "The game object to set the original world rotation on.")]
		InputPort<GameObject> inputObject = new InputPort<GameObject>();
		
		/// <summary>
		/// The rotation to set the input object's original world rotation to.
		/// </summary>
		[ScriptPort("originalRotation", "The rotation to set the input object's original world rotation to.")]
		InputPort<Quaternion> originalRotation = new InputPort<Quaternion>();
	}

	/// <summary>
	/// <c>ScriptAction</c> for updating an input component object's original rotation to its current rotation.
	/// </summary>
	[ScriptNode("Actions/Input/Update Original Rotation", "Sets the original world rotation of an input component object to its' current rotation.")]
	sealed class InputComponentUpdateOriginalRotationScriptAction: ScriptAction
	{
		protected override void OnExecuted()
		{
			InputComponent[] inputComponents = inputObject.GetValue().GetComponents<InputComponent>();
			if (inputComponents != null)
			{
				foreach (InputComponent component in inputComponents)
				{
					component.OriginalRotation = inputObject.GetValue().transform.rotation;
				}
			}
			SetAsDone();
		}

		/// <summary>
		/// The game object to update the original world rotation on.
		/// </summary>
		[ScriptPort("inputObject", "The game object to update the original world rotation on.")]
		InputPort<GameObject> inputObject = new InputPort<GameObject>();
	}
	
	/// <summary>
	/// <c>ScriptAction</c> for getting an input component object's original position.
	/// </summary>
	[ScriptNode("Actions/Input/Get Original Position", "Gets the original world position of an input component object.")]
	sealed class InputComponentGetOriginalPositionScriptAction: ScriptAction
	{
		protected override void OnExecuted()
		{
			InputComponent inputComponent = inputObject.GetValue().GetComponent<InputComponent>();

			if (inputComponent != null)
			{
				originalPosition.Value = inputComponent.OriginalPosition;
			}
			else
			{
				originalPosition.Value = Vector3.zero;
			}

			SetAsDone();
		}

		/// <summary>
		/// The game object to get the original world position from.
		/// </summary>
		[ScriptPort("inputObject", "The game object to get the original world position from.")]
		InputPort<GameObject> inputObject = new InputPort<GameObject>();
		
		/// <summary>
		/// The input object's original world position.
		/// </summary>
		[ScriptPort("originalPosition", "The input object's original world position.")]
		OutputPort<Vector3> originalPosition = new OutputPort<Vector3>();
	}

	/// <summary>
	/// <c>ScriptAction</c> for setting an input component object's original position.
	/// </summary>
	[ScriptNode("Actions/Input/Set Original Position", "Sets the original world position of an input component object to the given position.")]
	sealed class InputComponentSetOriginalPositionScriptAction: ScriptAction
	{
		protected override void OnExecuted()
		{
			InputComponent[] inputComponents = inputObject.GetValue().GetComponents<InputComponent>();
			if (inputComponents != null)
			{
				foreach (InputComponent component in inputComponents)
				{
					component.OriginalPosition = (Vector3)this.originalPosition;
				}
			}
			SetAsDone();
		}

		/// <summary>
		/// The game object to set the original world position on.
		/// </summary>
		[ScriptPort("inputObject", "The game object to set the original world position on.")]
		InputPort<GameObject> inputObject = new InputPort<GameObject>();
		
		/// <summary>
		/// The position to set the input object's original world position to.
		/// </summary>
		[ScriptPort("originalPosition", "The position to set the input object's original world position to.")]
		InputPort<Vector3> originalPosition = new InputPort<Vector3>();
	}

	/// <summary>
	/// <c>ScriptAction</c> for updating an input component object's original position to its current position.
	/// </summary>
	[ScriptNode("Actions/Input/Update Original Position", "Sets the original world position of an input component object to its' current position.")]
	sealed class InputComponentUpdateOriginalPositionScriptAction: ScriptAction
	{
		protected override void OnExecuted()
		{
			InputComponent[] inputComponents = inputObject.GetValue().GetComponents<InputComponent>();
			if (inputComponents != null)
			{
				foreach (InputComponent component in inputComponents)
				{
					component.OriginalPosition = inputObject.GetValue().transform.position;
				}
			}
			SetAsDone();
		}

		/// <summary>
		/// The game object to update the original world position on.
		/// </summary>
		[ScriptPort("inputObject", "The game object to update the original world position on.")]
		InputPort<GameObject> inputObject = new InputPort<GameObject>();
	}

	/// <summary>
	/// <c>ScriptAction</c> for updating an input component object's original rotation and position to its current rotation and position.
	/// </summary>
	[ScriptNode("Actions/Input/Update Original Position And Rotation", "Sets the original world position and rotation of an input component object to its' current position and rotation.")]
	sealed class InputComponentUpdateOriginalPositionAndRotationScriptAction: ScriptAction
	{
		protected override void OnExecuted()
		{
			InputComponent[] inputComponents = inputObject.GetValue().GetComponents<InputComponent>();
			if (inputComponents != null)
			{
				foreach (InputComponent component in inputComponents)
				{
					component.OriginalPosition = inputObject.GetValue().transform.position;
					component.OriginalRotation = inputObject.GetValue().transform.rotation;
				}
			}
			SetAsDone();
		}

		/// <summary>
		/// The game object to update the original world position and rotation on.
		/// </summary>
		[ScriptPort("inputObject", "The game object to update the original world position and rotation on.")]
		InputPort<GameObject> inputObject = new InputPort<GameObject>();
	}
	#endregion
}

namespace InputModule.ScriptingNodes.Actions.Set
{
	#region SetActions
	/// <summary>
	/// <c>ScriptAction</c> that sets tolerance on a given Traceable.
	/// </summary>
	[ScriptNode("Actions/Input/Traceable Set Tolerance", "Sets the tolerance on the given Traceable.")]
	sealed class TraceableSetToleranceScriptAction: ScriptAction
	{
		protected override void OnExecuted()
		{
			GameObject gameObject = traceable.GetValue();

			if (gameObject != null)
			{
				PathTraceable traceableComponent = gameObject.GetComponent<PathTraceable>();

				if (traceableComponent != null)
				{
					traceableComponent.Tolerance = tolerance.GetValue();
				}
				else
				{
					LogError("No PathTraceable component found on GameObject!");
				}
			}
			else
			{
				LogError("No Traceable GameObject set!");
			}

			SetAsDone();
		}

		/// <summary>
		/// The game object to get trace points for.
		/// </summary>
		[ScriptPort("traceable", "The game object to get trace points for.")]
		InputPort<GameObject> traceable = new InputPort<GameObject>();

		/// <summary>
		/// The desired tracing tolerance on the given Traceable.
		/// </summary>
		[ScriptPort("tolerance", "The desired tracing tolerance on the given Traceable.")]
		InputPort<float> tolerance = new InputPort<float>();
	}

	/// <summary>
	/// <c>ScriptAction</c> that sets success percentage on a given Traceable.
	/// </summary>
	[ScriptNode("Actions/Input/Traceable Set Success Percentage", "Sets the success percentage on the given Traceable.")]
	sealed class TraceableSetSuccessPercentageScriptAction: ScriptAction
	{
		protected override void OnExecuted()
		{
			GameObject gameObject = traceable.GetValue();

			if (gameObject != null)
			{
				PathTraceable traceableComponent = gameObject.GetComponent<PathTraceable>();

				if (traceableComponent != null)
				{
					traceableComponent.SuccessPercentage = this.successPercentage.GetValue();
				}
				else
				{
					LogError("No PathTraceable component found on GameObject!");
				}
			}
			else
			{
				LogError("No Traceable GameObject set!");
			}

			SetAsDone();
		}

		/// <summary>
		/// The game object to get trace points for.
		/// </summary>
		[ScriptPort("traceable", "The game object to get trace points for.")]
		InputPort<GameObject> traceable = new InputPort<GameObject>();

		/// <summary>
		/// The desired tracing success percentage on the given Traceable.
		/// </summary>
		[ScriptPort("successPercentage", "The desired tracing success percentage on the given Traceable.")]
		InputPort<int> successPercentage = new InputPort<int>();
	}
	#endregion
}
