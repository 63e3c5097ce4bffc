using CalmScript;
using Utils.IO;

namespace Utils.ScriptingNodes
{
	[ScriptNode("Actions/Utils/IO/IStorage/IStorage Get String Data", "Returns string data from a specific storage key. Uses UTF-8 encoding by default.")]
	internal sealed class IStorageCallGetStringData : ScriptAction
	{
		[ScriptPort("storage", "The storage.")]
		private InputPort<IStorage> storage = new InputPort<IStorage>();
		[ScriptPort("key", "The storage key.")]
		private InputPort<string> key = new InputPort<string>();

		[ScriptPort("result", "The data.")]
		private OutputPort<string> result = new OutputPort<string>();

		protected override void OnExecuted()
		{
			IStorage storage = this.storage.GetValue();
			if (storage != null)
			{
				this.result.Value = storage.GetStringData(this.key);
			}
			else
			{
				base.LogError("The input 'storage' has not been set.");
				// Clearing the result stops a value from an earlier run being passed on when no
				// storage is connected; the node still completes.
				this.result.Value = null;
			}
			base.SetAsDone();
		}
	}
}
