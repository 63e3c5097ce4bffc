/*
 * Reads a global parameter as a string array by calling GlobalParameters.GetValues rather than
 * GetExpandedValues, assigns that array directly to the result output and then marks the action
 * done.
 */
namespace ResourceManager.ScriptingNodes
{
	using CalmScript;

	/// <summary>
	/// Scripting node for calling the GlobalParameters.GetValues() method.
	/// </summary>
	[ScriptNode("Actions/ResourceManager/GlobalParameters/GlobalParameters Get Values", "Returns the values of a parameter by its key.")]
	sealed class GlobalParametersCallGetValues : ScriptAction
	{
		[ScriptPort("key", "The parameter key.")]
		readonly InputPort<string> key = new InputPort<string>();

		[ScriptPort("result", "The parameter values, or null if the parameter did not exist.")]
		readonly OutputPort<string[]> result = new OutputPort<string[]>();

		protected override void OnExecuted()
		{
			result.Value = GlobalParameters.GetValues(key);
			SetAsDone();
		}
	}
}
