/*
 * Exposes GlobalParameters.ContainsKey to scripts as a branching action: the key from its input
 * port is looked up, and the flow continues on the true branch when it is present and on the false
 * branch otherwise.
 */
namespace ResourceManager.ScriptingNodes
{
	using CalmScript;

	/// <summary>
	/// Scripting node for calling the GlobalParameters.ContainsKey() method.
	/// </summary>
	[ScriptNode("Actions/ResourceManager/GlobalParameters/GlobalParameters Contains Key", "Returns if a specific parameter exists.")]
	sealed class GlobalParametersCallContainsKey : BranchScriptAction
	{
		[ScriptPort("key", "The parameter key.")]
		readonly InputPort<string> key = new InputPort<string>();

		protected override void OnExecuted()
		{
			if (GlobalParameters.ContainsKey(key))
				ExecuteOnTrue();
			else
				ExecuteOnFalse();
		}
	}
}
