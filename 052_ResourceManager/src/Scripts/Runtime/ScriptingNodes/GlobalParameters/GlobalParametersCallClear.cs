namespace ResourceManager.ScriptingNodes
{
	using CalmScript;

	/// <summary>
	/// Scripting node for calling the GlobalParameters.Clear() method.
	/// </summary>
	[ScriptNode("Actions/ResourceManager/GlobalParameters/GlobalParameters Clear", "Clears out all global parameters.")]
	sealed class GlobalParametersCallClear : ScriptAction
	{
		protected override void OnExecuted()
		{
			GlobalParameters.Clear();
			SetAsDone();
		}
	}
}
