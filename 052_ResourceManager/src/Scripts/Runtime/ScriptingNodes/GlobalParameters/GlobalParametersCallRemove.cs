/*
 * Removes a global parameter by key and branches on the boolean that GlobalParameters.Remove
 * returns.
 */
namespace ResourceManager.ScriptingNodes
{
	using CalmScript;

	/// <summary>
	/// Scripting node for calling the GlobalParameters.Remove() method.
	/// </summary>
	[ScriptNode("Actions/ResourceManager/GlobalParameters/GlobalParameters Remove", "Removes a specific parameter by its key.")]
	sealed class GlobalParametersCallRemove : BranchScriptAction
	{
		[ScriptPort("key", "The parameter key.")]
		readonly InputPort<string> key = new InputPort<string>();

		protected override void OnExecuted()
		{
			// Remove runs as part of the test, so the false branch still follows an attempted
			// removal.
			if (GlobalParameters.Remove(key))
				ExecuteOnTrue();
			else
				ExecuteOnFalse();
		}
	}
}
