/*
 * Script node that removes a key from a storage and branches on the boolean that RemoveKey
 * returns.
 */
using CalmScript;
using Utils.IO;

namespace Utils.ScriptingNodes
{
	[ScriptNode("Actions/Utils/IO/IStorage/IStorage Remove Key", "Removes storage data using its key.")]
	internal sealed class IStorageCallRemoveKey : BranchScriptAction
	{
		[ScriptPort("storage", "The storage.")]
		private InputPort<IStorage> storage = new InputPort<IStorage>();
		[ScriptPort("key", "The storage key.")]
		private InputPort<string> key = new InputPort<string>();

		protected override void OnExecuted()
		{
			IStorage storage = this.storage.GetValue();
			if (storage != null)
			{
				if (storage.RemoveKey(this.key))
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
				// A missing storage is logged and takes the same false branch as a failed removal,
				// so the branch alone cannot tell the two cases apart.
				base.ExecuteOnFalse();
			}
		}
	}
}
