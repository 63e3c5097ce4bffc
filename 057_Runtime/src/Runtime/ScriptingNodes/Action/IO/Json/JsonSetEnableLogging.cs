/*
 * Script node that writes its input to the static Json.EnableLogging setting, which is shared with
 * every reader of that setting, including the matching get node.
 */
using CalmScript;

namespace Utils.ScriptingNodes
{
	[ScriptNode("Actions/Utils/Json/Set/Set Json EnableLogging", "Sets the enable logging on a Json.")]
	internal sealed class JsonSetEnableLogging : ScriptAction
	{
		[ScriptPort("enableLogging", "The enable logging value to set for the Json.")]
		private InputPort<bool> enableLogging = new InputPort<bool>();

		protected override void OnExecuted()
		{
			Json.EnableLogging = this.enableLogging.GetValue();
			base.SetAsDone();
		}
	}
}
