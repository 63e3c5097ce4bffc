/*
 * Reads the multi-value form of a global parameter through GlobalParameters.GetExpandedValues and
 * places the returned string array, exactly as returned, on the result output; the action then
 * completes without branching.
 */
namespace ResourceManager.ScriptingNodes
{
	using CalmScript;

	/// <summary>
	/// Scripting node for calling the GlobalParameters.GetExpandedValues() method.
	/// </summary>
	[ScriptNode("Actions/ResourceManager/GlobalParameters/GlobalParameters Get Expanded Values", "Returns the expanded values of a parameter by its key.")]
	sealed class GlobalParametersCallGetExpandedValues : ScriptAction
	{
		[ScriptPort("key", "The parameter key.")]
		readonly InputPort<string> key = new InputPort<string>();

		[ScriptPort("result", "The expanded parameter values, or null if the parameter did not exist.")]
		readonly OutputPort<string[]> result = new OutputPort<string[]>();

		protected override void OnExecuted()
		{
			// A null array is passed on unchanged; nothing here checks it.
			result.Value = GlobalParameters.GetExpandedValues(key);
			SetAsDone();
		}
	}
}
