/*
 * Reads moveDir from the Axis Event Data on its input port into a MoveDirection output, falling
 * back to the enum's zero member when the event data is null.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/EventSystems/AxisEventData/Get/Get AxisEventData MoveDir", "Gets the move dir from an Axis Event Data.", UnityDocsFunction = "EventSystems.AxisEventData-moveDir")]
	internal sealed class AxisEventDataGetMoveDir : ScriptAction
	{
		[ScriptPort("axisEventData", "The Axis Event Data.")]
		private InputPort<global::UnityEngine.EventSystems.AxisEventData> axisEventData = new InputPort<global::UnityEngine.EventSystems.AxisEventData>();

		[ScriptPort("moveDir", "The resulting move dir from the Axis Event Data.")]
		private OutputPort<global::UnityEngine.EventSystems.MoveDirection> result = new OutputPort<global::UnityEngine.EventSystems.MoveDirection>();

		protected override void OnExecuted()
		{
			global::UnityEngine.EventSystems.AxisEventData axisEventData = this.axisEventData.GetValue();
			// AxisEventData is a plain event class, not a Unity object, so this is an ordinary
			// reference comparison.
			if (axisEventData != null)
			{
				result.Value = axisEventData.moveDir;
			}
			else
			{
				result.Value = 0;
			}
			this.SetAsDone();
		}
	}
}
