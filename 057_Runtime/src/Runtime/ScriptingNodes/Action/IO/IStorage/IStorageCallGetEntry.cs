/*
 * Script node that looks up an entry in a storage by key, publishes it on the entry output, and
 * then branches on whether the lookup returned an entry.
 */
using CalmScript;
using Utils.IO;

namespace Utils.ScriptingNodes
{
	[ScriptNode("Actions/Utils/IO/IStorage/IStorage Get Entry", "Returns a storage entry from a key.")]
	internal sealed class IStorageCallGetEntry : BranchScriptAction
	{
		[ScriptPort("storage", "The storage.")]
		private InputPort<IStorage> storage = new InputPort<IStorage>();
		[ScriptPort("key", "The storage key.")]
		private InputPort<string> key = new InputPort<string>();
		[ScriptPort("entry", "The storage entry.")]
		private OutputPort<IStorageEntry> entry = new OutputPort<IStorageEntry>();

		protected override void OnExecuted()
		{
			IStorage storage = this.storage.GetValue();
			if (storage != null)
			{
				// The entry output is written before branching, so nodes on either branch read the
				// current lookup result; on the false branch that value is always null.
				IStorageEntry result = storage.GetEntry(this.key);
				this.entry.Value = result;
				if (result != null)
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
				this.entry.Value = null;
				base.ExecuteOnFalse();
			}
		}
	}
}
