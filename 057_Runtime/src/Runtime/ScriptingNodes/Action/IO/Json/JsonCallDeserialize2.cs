/*
 * Script node that fills an existing object from JSON text and then completes without branching; a
 * null target is logged and skipped.
 */
using CalmScript;

namespace Utils.ScriptingNodes
{
	[ScriptNode("Actions/Utils/Json/Json Deserialize #2", "Deserializes a JSON-encoded string into an existing object.")]
	internal sealed class JsonCallDeserialize2 : ScriptAction
	{
		[ScriptPort("json", "The JSON-encoded string.")]
		private InputPort<string> json = new InputPort<string>();
		[ScriptPort("obj", "The object to deserialize into.")]
		private InputPort<object> obj = new InputPort<object>();
		[ScriptPort("optimized", "If optimization is enabled. Will not allow whitespaces.")]
		private InputPort<bool> optimized = new InputPort<bool>(false);

		protected override void OnExecuted()
		{
			object obj = this.obj.GetValue();
			if (obj != null)
			{
				// The node has no branch or result output, so a graph cannot see through this node
				// whether the text was parsed.
				Json.Deserialize(this.json, obj, this.optimized);
			}
			else
			{
				base.LogError("The input 'obj' has not been set!");
			}
			base.SetAsDone();
		}
	}
}
