/*
 * Script node that tries to read string data for a key from a storage and branches on success,
 * exposing the text it read on the data output.
 */
using CalmScript;
using Utils.IO;

namespace Utils.ScriptingNodes
{
	[ScriptNode("Actions/Utils/IO/IStorage/IStorage Try Get String Data", "Attempts to get string data from a specific storage key. Uses UTF-8 encoding by default.")]
	internal sealed class IStorageCallTryGetStringData : BranchScriptAction
	{
		[ScriptPort("storage", "The storage.")]
		private InputPort<IStorage> storage = new InputPort<IStorage>();
		[ScriptPort("key", "The storage key.")]
		private InputPort<string> key = new InputPort<string>();
		[ScriptPort("data", "The output data value.")]
		private OutputPort<string> data = new OutputPort<string>();

		protected override void OnExecuted()
		{
			IStorage storage = this.storage.GetValue();
			if (storage != null)
			{
				var result = storage.TryGetStringData(this.key, out string data);
				this.data.Value = data;

				if (result)
				{
					base.ExecuteOnTrue();
				}
				else
				{
					base.ExecuteOnFalse();
				}
			}
			else
			{
				base.LogError("The input 'storage' has not been set.");
				// With no storage connected, the output is cleared to null so that a string from
				// an earlier run is not passed to nodes on the false branch.
				this.data.Value = null;
				base.ExecuteOnFalse();
			}
		}
	}
}
