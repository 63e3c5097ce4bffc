/*
 * Writes the Vector2 from the moveVector port into the supplied Axis Event Data; when the event
 * data is null nothing is written but the action still completes.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/EventSystems/AxisEventData/Set/Set AxisEventData MoveVector", "Sets the move vector on an Axis Event Data.", UnityDocsFunction = "EventSystems.AxisEventData-moveVector")]
	internal sealed class AxisEventDataSetMoveVector : ScriptAction
	{
		[ScriptPort("axisEventData", "The Axis Event Data.")]
		private InputPort<global::UnityEngine.EventSystems.AxisEventData> axisEventData = new InputPort<global::UnityEngine.EventSystems.AxisEventData>();

		[ScriptPort("moveVector", "The move vector value to set for the Axis Event Data.")]
		private InputPort<global::UnityEngine.Vector2> moveVector = new InputPort<global::UnityEngine.Vector2>();

		protected override void OnExecuted()
		{
			global::UnityEngine.EventSystems.AxisEventData axisEventData = this.axisEventData.GetValue();
			if (axisEventData != null)
			{
				// The Vector2 struct is copied into the event data, so later edits to the source
				// do not reach it.
				axisEventData.moveVector = moveVector.GetValue();
			}
			this.SetAsDone();
		}
	}
}
