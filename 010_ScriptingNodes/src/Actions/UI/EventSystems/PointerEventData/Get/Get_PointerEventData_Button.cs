/*
 * Reads which InputButton the given Pointer Event Data reports and outputs it as a
 * PointerEventData.InputButton, then marks the action done.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/EventSystems/PointerEventData/Get/Get PointerEventData Button", "Gets the button from a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-button")]
	internal sealed class PointerEventDataGetButton : ScriptAction
	{
		[ScriptPort("pointerEventData", "The Pointer Event Data.")]
		private InputPort<global::UnityEngine.EventSystems.PointerEventData> pointerEventData = new InputPort<global::UnityEngine.EventSystems.PointerEventData>();

		[ScriptPort("button", "The resulting button from the Pointer Event Data.")]
		private OutputPort<global::UnityEngine.EventSystems.PointerEventData.InputButton> result = new OutputPort<global::UnityEngine.EventSystems.PointerEventData.InputButton>();

		protected override void OnExecuted()
		{
			global::UnityEngine.EventSystems.PointerEventData pointerEventData = this.pointerEventData.GetValue();
			if (pointerEventData != null)
			{
				result.Value = pointerEventData.button;
			}
			else
			{
				// The constant 0 converts to the enum, so null event data yields the InputButton
				// member with value 0, which a real event can also report.
				result.Value = 0;
			}
			this.SetAsDone();
		}
	}
}
