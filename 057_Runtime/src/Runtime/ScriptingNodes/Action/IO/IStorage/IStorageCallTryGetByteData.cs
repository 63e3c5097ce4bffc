/*
 * Script node that tries to read byte data for a key from a storage, publishes whatever the out
 * parameter holds, and branches on the try result.
 */
using CalmScript;
using Utils.IO;

namespace Utils.ScriptingNodes
{
	[ScriptNode("Actions/Utils/IO/IStorage/IStorage Try Get Byte Data", "Attempts to get string data from a specific storage key.")]
	internal sealed class IStorageCallTryGetByteData : BranchScriptAction
	{
		[ScriptPort("storage", "The storage.")]
		private InputPort<IStorage> storage = new InputPort<IStorage>();
		[ScriptPort("key", "The storage key.")]
		private InputPort<string> key = new InputPort<string>();
		[ScriptPort("data", "The output data value.")]
		private OutputPort<byte[]> data = new OutputPort<byte[]>();

		protected override void OnExecuted()
		{
			IStorage storage = this.storage.GetValue();
			if (storage != null)
			{
				var result = storage.TryGetByteData(this.key, out byte[] data);
				// The out value is copied to the data output before branching, whatever the
				// result, so nodes on the false branch see what TryGetByteData left in it.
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
				this.data.Value = null;
				base.ExecuteOnFalse();
			}
		}
	}
}
