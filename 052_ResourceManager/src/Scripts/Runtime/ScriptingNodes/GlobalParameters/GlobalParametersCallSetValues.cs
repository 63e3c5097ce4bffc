/*
 * Stores a string array under one key in the global parameters, taking the array from an
 * ArrayInputPort, then completes the action.
 */
namespace ResourceManager.ScriptingNodes
{
	using CalmScript;

	/// <summary>
	/// Scripting node for calling the GlobalParameters.SetValues() method.
	/// </summary>
	[ScriptNode("Actions/ResourceManager/GlobalParameters/GlobalParameters Set Values", "Sets the values of a global parameter.")]
	sealed class GlobalParametersCallSetValues : ScriptAction
	{
		[ScriptPort("key", "The parameter key.")]
		readonly InputPort<string> key = new InputPort<string>();

		[ScriptPort("values", "The parameter values.")]
		readonly ArrayInputPort<string> values = new ArrayInputPort<string>();

		protected override void OnExecuted()
		{
			// The values port is passed unchecked, so an empty array reaches SetValues as is.
			GlobalParameters.SetValues(key, values);
			SetAsDone();
		}
	}
}
