/*
 * Publishes the current global parameter keys as a string array and completes the action.
 */
using System.Linq;

namespace ResourceManager.ScriptingNodes
{
	using CalmScript;

	/// <summary>
	/// Scripting node for calling the GlobalParameters.ParameterKeys getter.
	/// </summary>
	[ScriptNode("Actions/ResourceManager/GlobalParameters/Get/Get GlobalParameters ParameterKeys", "Gets the parameter keys from a Global Parameters.")]
	sealed class GlobalParametersGetParameterKeys : ScriptAction
	{
		[ScriptPort("parameterKeys", "The resulting parameter keys from the Global Parameters.")]
		readonly OutputPort<string[]> result = new OutputPort<string[]>();

		protected override void OnExecuted()
		{
			// ToArray copies the keys into a new array, so the output is a snapshot that later
			// parameter changes do not alter.
			result.Value = GlobalParameters.ParameterKeys.ToArray();
			SetAsDone();
		}
	}
}
