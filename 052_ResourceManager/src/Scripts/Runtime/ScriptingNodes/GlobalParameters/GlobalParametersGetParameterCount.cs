/*
 * Publishes the current number of global parameters on an integer output and completes the action.
 */
namespace ResourceManager.ScriptingNodes
{
	using CalmScript;

	/// <summary>
	/// Scripting node for calling the GlobalParameters.ParameterCount getter.
	/// </summary>
	[ScriptNode("Actions/ResourceManager/GlobalParameters/Get/Get GlobalParameters ParameterCount", "Gets the parameter count from a Global Parameters.")]
	sealed class GlobalParametersGetParameterCount : ScriptAction
	{
		/// <summary>
		/// Appears in the graph as parameterCount; result is only the field name inside this class.
		/// </summary>
		[ScriptPort("parameterCount", "The resulting parameter count from the Global Parameters.")]
		readonly OutputPort<int> result = new OutputPort<int>();

		protected override void OnExecuted()
		{
			result.Value = GlobalParameters.ParameterCount;
			SetAsDone();
		}
	}
}
