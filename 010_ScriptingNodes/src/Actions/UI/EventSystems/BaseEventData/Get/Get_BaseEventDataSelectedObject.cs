/*
 * Outputs the GameObject stored as selectedObject in the given Base Event Data, or null if the
 * event data is null, and then marks the action done.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/EventSystems/BaseEventData/Get/Get BaseEventData SelectedObject", "Gets the selected object from a Base Event Data.", UnityDocsFunction = "EventSystems.BaseEventData-selectedObject")]
	internal sealed class BaseEventDataGetSelectedObject : ScriptAction
	{
		[ScriptPort("baseEventData", "The Base Event Data.")]
		private InputPort<global::UnityEngine.EventSystems.BaseEventData> baseEventData = new InputPort<global::UnityEngine.EventSystems.BaseEventData>();

		[ScriptPort("selectedObject", "The resulting selected object from the Base Event Data.")]
		private OutputPort<global::UnityEngine.GameObject> result = new OutputPort<global::UnityEngine.GameObject>();

		protected override void OnExecuted()
		{
			global::UnityEngine.EventSystems.BaseEventData baseEventData = this.baseEventData.GetValue();
			if (baseEventData != null)
			{
				result.Value = baseEventData.selectedObject;
			}
			else
			{
				// Downstream nodes receive null both for missing event data and for a
				// selectedObject that is itself null, so they cannot tell these apart.
				result.Value = null;
			}
			this.SetAsDone();
		}
	}
}
