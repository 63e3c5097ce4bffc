/*
 * Script node that passes a source and a destination storage to StorageHelper.MergeStorages, with
 * a flag for saving the destination afterwards, and then completes.
 */
using CalmScript;
using Utils.IO;

namespace Utils.ScriptingNodes
{
	[ScriptNode("Actions/Utils/IO/StorageHelper/StorageHelper Merge Storages", "Merges two storages together.")]
	internal sealed class StorageHelperCallMergeStorages : ScriptAction
	{
		[ScriptPort("source", "The source storage.")]
		private InputPort<IStorage> source = new InputPort<IStorage>();
		[ScriptPort("destination", "The destination storage.")]
		private InputPort<IStorage> destination = new InputPort<IStorage>();
		[ScriptPort("saveDestination", "If the destination storage should be saved after the merge.")]
		private InputPort<bool> saveDestination = new InputPort<bool>(false);

		protected override void OnExecuted()
		{
			IStorage source = this.source.GetValue();
			IStorage destination = this.destination.GetValue();
			if (source != null && destination != null)
			{
				StorageHelper.MergeStorages(source, destination, this.saveDestination);
			}
			else if (source == null && destination == null)
			{
				base.LogError("The inputs 'source' and 'destination' have not been set.");
			}
			else if (source == null)
			{
				base.LogError("The input 'source' has not been set.");
			}
			else if (destination == null)
			{
				base.LogError("The input 'destination' has not been set.");
			}
			base.SetAsDone();
		}
	}
}
