/*
 * Passes the GameObject from its selectedObject port to the selectedObject setter of the given
 * Base Event Data; with no event data it only completes.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/EventSystems/BaseEventData/Set/Set BaseEventData SelectedObject", "Sets the selected object on a Base Event Data.", UnityDocsFunction = "EventSystems.BaseEventData-selectedObject")]
	internal sealed class BaseEventDataSetSelectedObject : ScriptAction
	{
		[ScriptPort("baseEventData", "The Base Event Data.")]
		private InputPort<global::UnityEngine.EventSystems.BaseEventData> baseEventData = new InputPort<global::UnityEngine.EventSystems.BaseEventData>();

		[ScriptPort("selectedObject", "The selected object value to set for the Base Event Data.")]
		private InputPort<global::UnityEngine.GameObject> selectedObject = new InputPort<global::UnityEngine.GameObject>();

		protected override void OnExecuted()
		{
			global::UnityEngine.EventSystems.BaseEventData baseEventData = this.baseEventData.GetValue();
			if (baseEventData != null)
			{
				// A null GameObject from the port is not filtered out; it is handed to the setter
				// like any other value.
				baseEventData.selectedObject = selectedObject.GetValue();
			}
			this.SetAsDone();
		}
	}
}
