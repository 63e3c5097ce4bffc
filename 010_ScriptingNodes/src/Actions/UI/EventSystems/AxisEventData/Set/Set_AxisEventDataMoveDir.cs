/*
 * Assigns a MoveDirection from its input port to moveDir on the given Axis Event Data, changing
 * only that object and producing no output.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/EventSystems/AxisEventData/Set/Set AxisEventData MoveDir", "Sets the move dir on an Axis Event Data.", UnityDocsFunction = "EventSystems.AxisEventData-moveDir")]
	internal sealed class AxisEventDataSetMoveDir : ScriptAction
	{
		[ScriptPort("axisEventData", "The Axis Event Data.")]
		private InputPort<global::UnityEngine.EventSystems.AxisEventData> axisEventData = new InputPort<global::UnityEngine.EventSystems.AxisEventData>();

		[ScriptPort("moveDir", "The move dir value to set for the Axis Event Data.")]
		private InputPort<global::UnityEngine.EventSystems.MoveDirection> moveDir = new InputPort<global::UnityEngine.EventSystems.MoveDirection>();

		protected override void OnExecuted()
		{
			global::UnityEngine.EventSystems.AxisEventData axisEventData = this.axisEventData.GetValue();
			if (axisEventData != null)
			{
				// Since the event data is a reference type, the change is visible to every holder
				// of this same instance.
				axisEventData.moveDir = moveDir.GetValue();
			}
			this.SetAsDone();
		}
	}
}
