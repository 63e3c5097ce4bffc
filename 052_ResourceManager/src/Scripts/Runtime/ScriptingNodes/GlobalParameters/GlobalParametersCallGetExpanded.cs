/*
 * Same flow as the plain Get node, but the lookup goes through GlobalParameters.GetExpanded, and
 * whatever string it returns, null included, is passed straight to the result output before the
 * action completes.
 */
namespace ResourceManager.ScriptingNodes
{
	using CalmScript;

	/// <summary>
	/// Scripting node for calling the GlobalParameters.GetExpanded() method.
	/// </summary>
	[ScriptNode("Actions/ResourceManager/GlobalParameters/GlobalParameters Get Expanded", "Returns the expanded value of a parameter by its key.")]
	sealed class GlobalParametersCallGetExpanded : ScriptAction
	{
		[ScriptPort("key", "The parameter key.")]
		readonly InputPort<string> key = new InputPort<string>();

		[ScriptPort("result", "The expanded parameter value, or null if the parameter did not exist.")]
		readonly OutputPort<string> result = new OutputPort<string>();

		protected override void OnExecuted()
		{
			result.Value = GlobalParameters.GetExpanded(key);
			SetAsDone();
		}
	}
}
