/*
 * Reads currentInputModule from the Base Event Data on its input port and outputs that
 * BaseInputModule reference, or null when no event data is supplied, then completes.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/EventSystems/BaseEventData/Get/Get BaseEventData CurrentInputModule", "Gets the current input module from a Base Event Data.", UnityDocsFunction = "EventSystems.BaseEventData-currentInputModule")]
	internal sealed class BaseEventDataGetCurrentInputModule : ScriptAction
	{
		[ScriptPort("baseEventData", "The Base Event Data.")]
		private InputPort<global::UnityEngine.EventSystems.BaseEventData> baseEventData = new InputPort<global::UnityEngine.EventSystems.BaseEventData>();

		[ScriptPort("currentInputModule", "The resulting current input module from the Base Event Data.")]
		private OutputPort<global::UnityEngine.EventSystems.BaseInputModule> result = new OutputPort<global::UnityEngine.EventSystems.BaseInputModule>();

		protected override void OnExecuted()
		{
			global::UnityEngine.EventSystems.BaseEventData baseEventData = this.baseEventData.GetValue();
			if (baseEventData != null)
			{
				// The module reference itself is forwarded, not a copy.
				result.Value = baseEventData.currentInputModule;
			}
			else
			{
				// Unlike the value-type getters, the fallback is null because BaseInputModule is a
				// reference type.
				result.Value = null;
			}
			this.SetAsDone();
		}
	}
}
