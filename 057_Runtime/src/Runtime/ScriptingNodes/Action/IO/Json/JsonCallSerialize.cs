/*
 * Script node that turns any object into JSON text on the result output, passing the optimized
 * flag through to Json.Serialize, and then completes.
 */
using CalmScript;

namespace Utils.ScriptingNodes
{
	[ScriptNode("Actions/Utils/Json/Json Serialize", "Serializes an object into a JSON-encoded string.")]
	internal sealed class JsonCallSerialize : ScriptAction
	{
		[ScriptPort("obj", "The object to serialize.")]
		private InputPort<object> obj = new InputPort<object>();
		[ScriptPort("optimized", "If the JSON-encoded string is optimized. This means no whitespace at all.")]
		private InputPort<bool> optimized = new InputPort<bool>(false);

		[ScriptPort("result", "The JSON-encoded string.")]
		private OutputPort<string> result = new OutputPort<string>();

		protected override void OnExecuted()
		{
			// No input is checked here: whatever the obj port holds, null included, goes straight
			// to Json.Serialize.
			this.result.Value = Json.Serialize(this.obj.GetValue(), this.optimized);
			base.SetAsDone();
		}
	}
}
