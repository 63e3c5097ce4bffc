/*
 * Outputs the moveVector Vector2 carried by the given Axis Event Data, or Vector2.zero when no
 * event data arrives, then marks the action done.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/EventSystems/AxisEventData/Get/Get AxisEventData MoveVector", "Gets the move vector from an Axis Event Data.", UnityDocsFunction = "EventSystems.AxisEventData-moveVector")]
	internal sealed class AxisEventDataGetMoveVector : ScriptAction
	{
		[ScriptPort("axisEventData", "The Axis Event Data.")]
		private InputPort<global::UnityEngine.EventSystems.AxisEventData> axisEventData = new InputPort<global::UnityEngine.EventSystems.AxisEventData>();

		[ScriptPort("moveVector", "The resulting move vector from the Axis Event Data.")]
		private OutputPort<global::UnityEngine.Vector2> result = new OutputPort<global::UnityEngine.Vector2>();

		protected override void OnExecuted()
		{
			global::UnityEngine.EventSystems.AxisEventData axisEventData = this.axisEventData.GetValue();
			if (axisEventData != null)
			{
				result.Value = axisEventData.moveVector;
			}
			else
			{
				// A zero vector is returned for null input, so callers see the same value as event
				// data whose moveVector is (0, 0).
				result.Value = global::UnityEngine.Vector2.zero;
			}
			this.SetAsDone();
		}
	}
}
