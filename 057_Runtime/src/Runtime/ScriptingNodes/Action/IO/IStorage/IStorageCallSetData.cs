/*
 * Script node that stores an arbitrary object under a key in a storage, with an optional secure
 * flag, and then completes; nothing reports whether the write succeeded.
 */
using CalmScript;
using Utils.IO;

namespace Utils.ScriptingNodes
{
	[ScriptNode("Actions/Utils/IO/IStorage/IStorage Set Data", "Sets the data of a specific key in this storage.")]
	internal sealed class IStorageCallSetData : ScriptAction
	{
		[ScriptPort("storage", "The storage.")]
		private InputPort<IStorage> storage = new InputPort<IStorage>();
		[ScriptPort("key", "The storage key.")]
		private InputPort<string> key = new InputPort<string>();
		[ScriptPort("secure", "If the data should be stored securely.")]
		private InputPort<bool> secure = new InputPort<bool>(false);
		[ScriptPort("data", "The data object.")]
		private InputPort<object> data = new InputPort<object>();

		protected override void OnExecuted()
		{
			IStorage storage = this.storage.GetValue();
			if (storage != null)
			{
				// The data port is read explicitly as an object and handed to SetData; a missing
				// storage is only logged, and the node still finishes.
				storage.SetData(this.key, this.secure, this.data.GetValue());
			}
			else
			{
				base.LogError("The input 'storage' has not been set.");
			}
			base.SetAsDone();
		}
	}
}
