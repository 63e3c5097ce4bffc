/*
 * Looks up one global parameter with GlobalParameters.Get and publishes the returned string on the
 * result output, then completes the action; there is no branching and no error path.
 */
namespace ResourceManager.ScriptingNodes
{
	using CalmScript;

	/// <summary>
	/// Scripting node for calling the GlobalParameters.Get() method.
	/// </summary>
	[ScriptNode("Actions/ResourceManager/GlobalParameters/GlobalParameters Get", "Returns the value of a parameter by its key.")]
	sealed class GlobalParametersCallGet : ScriptAction
	{
		[ScriptPort("key", "The parameter key.")]
		readonly InputPort<string> key = new InputPort<string>();

		[ScriptPort("result", "The parameter value, or null if the parameter did not exist.")]
		readonly OutputPort<string> result = new OutputPort<string>();

		protected override void OnExecuted()
		{
			// Written before SetAsDone, so the output already holds this lookup when the action
			// reports completion.
			result.Value = GlobalParameters.Get(key);
			SetAsDone();
		}
	}
}
