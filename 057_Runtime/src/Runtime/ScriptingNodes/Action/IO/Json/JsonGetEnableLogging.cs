/*
 * Script node that copies the shared static Json.EnableLogging setting to its boolean output and
 * then completes.
 */
using CalmScript;

namespace Utils.ScriptingNodes
{
	[ScriptNode("Actions/Utils/Json/Get/Get Json EnableLogging", "Gets the enable logging from a Json.")]
	internal sealed class JsonGetEnableLogging : ScriptAction
	{
		[ScriptPort("enableLogging", "The resulting enable logging from the Json.")]
		private OutputPort<bool> result = new OutputPort<bool>();

		protected override void OnExecuted()
		{
			this.result.Value = Json.EnableLogging;
			base.SetAsDone();
		}
	}
}
