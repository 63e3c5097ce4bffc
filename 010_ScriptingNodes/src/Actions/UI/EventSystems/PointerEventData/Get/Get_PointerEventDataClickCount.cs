/*
 * Publishes the clickCount integer from the Pointer Event Data on its input port, writing 0 when
 * the event data is null, and completes the action.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/EventSystems/PointerEventData/Get/Get PointerEventData ClickCount", "Gets the click count from a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-clickCount")]
	internal sealed class PointerEventDataGetClickCount : ScriptAction
	{
		[ScriptPort("pointerEventData", "The Pointer Event Data.")]
		private InputPort<global::UnityEngine.EventSystems.PointerEventData> pointerEventData = new InputPort<global::UnityEngine.EventSystems.PointerEventData>();

		[ScriptPort("clickCount", "The resulting click count from the Pointer Event Data.")]
		private OutputPort<int> result = new OutputPort<int>();

		protected override void OnExecuted()
		{
			global::UnityEngine.EventSystems.PointerEventData pointerEventData = this.pointerEventData.GetValue();
			// The null check is a plain reference test, since PointerEventData is an ordinary
			// class rather than a Unity object.
			if (pointerEventData != null)
			{
				result.Value = pointerEventData.clickCount;
			}
			else
			{
				result.Value = 0;
			}
			this.SetAsDone();
		}
	}
}
