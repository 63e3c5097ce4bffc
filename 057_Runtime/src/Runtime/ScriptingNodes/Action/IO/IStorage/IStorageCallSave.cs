/*
 * Script node that saves a storage and takes the true branch only when Save returns true; a
 * missing storage logs an error and takes the false branch.
 */
using CalmScript;
using Utils.IO;

namespace Utils.ScriptingNodes
{
	[ScriptNode("Actions/Utils/IO/IStorage/IStorage Save", "Saves the storage.")]
	internal sealed class IStorageCallSave : BranchScriptAction
	{
		[ScriptPort("storage", "The storage.")]
		private InputPort<IStorage> storage = new InputPort<IStorage>();

		protected override void OnExecuted()
		{
			IStorage storage = this.storage.GetValue();
			if (storage != null)
			{
				if (storage.Save())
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
				base.ExecuteOnFalse();
			}
		}
	}
}
