/*
 * Script node that deserializes JSON text into a new object of a type chosen on the node, and
 * branches on success. OnModified retypes the dynamic obj output to match the type port, so the
 * output carries the chosen type before any run.
 */
using System;
using CalmScript;

namespace Utils.ScriptingNodes
{
	[ScriptNode("Actions/Utils/Json/Json Deserialize #1", "Deserializes a JSON-encoded string into a new object.")]
	internal sealed class JsonCallDeserialize : BranchScriptAction
	{
		[ScriptPort("json", "The JSON-encoded string.")]
		private InputPort<string> json = new InputPort<string>();
		[ScriptPort("type", "The type to deserialize into.")]
		private InputPort<Type> type = new InputPort<Type>();
		[ScriptPort("optimized", "If optimization is enabled. Will not allow whitespaces.")]
		private InputPort<bool> optimized = new InputPort<bool>(false);
		[ScriptPort("obj", "The decoded object.")]
		private DynamicOutputPort obj = new DynamicOutputPort();

		public JsonCallDeserialize()
		{
			// Bindings are turned off on the type port, so its value is set on the node itself
			// rather than supplied by another node at run time.
			this.type.AllowBindings = false;
		}

		protected override void OnModified()
		{
			base.OnModified();

			Type type = this.type.GetValue();
			this.obj.ChangeType(type);
		}

		protected override void OnExecuted()
		{
			// On failure the output is set to null, so nodes on the false branch never see an
			// object from an earlier successful run.
			if (Json.TryDeserialize(this.json, this.type, this.optimized, out object result))
			{
				this.obj.Value = result;
				base.ExecuteOnTrue();
			}
			else
			{
				this.obj.Value = null;
				base.ExecuteOnFalse();
			}
		}
	}
}
