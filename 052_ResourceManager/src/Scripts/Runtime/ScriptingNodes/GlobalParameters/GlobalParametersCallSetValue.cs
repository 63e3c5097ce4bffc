/*
 * Writes a single string value for a key into the global parameters from a script, then completes
 * the action.
 */
namespace ResourceManager.ScriptingNodes
{
	using CalmScript;

	/// <summary>
	/// Scripting node for calling the GlobalParameters.SetValue() method.
	/// </summary>
	[ScriptNode("Actions/ResourceManager/GlobalParameters/GlobalParameters Set Value", "Sets the value of a global parameter.")]
	sealed class GlobalParametersCallSetValue : ScriptAction
	{
		[ScriptPort("key", "The parameter key.")]
		readonly InputPort<string> key = new InputPort<string>();

		[ScriptPort("value", "The parameter value.")]
		readonly InputPort<string> value = new InputPort<string>();

		protected override void OnExecuted()
		{
			// Both ports go straight to SetValue, with no null checks in this node.
			GlobalParameters.SetValue(key, value);
			SetAsDone();
		}
	}
}
