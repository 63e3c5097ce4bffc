/*
 * Script node that stores text under a key in a storage, with an optional secure flag that
 * defaults to false, and then completes.
 */
using CalmScript;
using Utils.IO;

namespace Utils.ScriptingNodes
{
	[ScriptNode("Actions/Utils/IO/IStorage/IStorage Set String Data", "Sets the string data of a specific key in this storage. Uses UTF-8 encoding by default.")]
	internal sealed class IStorageCallSetStringData : ScriptAction
	{
		[ScriptPort("storage", "The storage.")]
		private InputPort<IStorage> storage = new InputPort<IStorage>();
		[ScriptPort("key", "The storage key.")]
		private InputPort<string> key = new InputPort<string>();
		[ScriptPort("secure", "If the data should be stored securely.")]
		private InputPort<bool> secure = new InputPort<bool>(false);
		[ScriptPort("text", "The text.")]
		private InputPort<string> text = new InputPort<string>();

		protected override void OnExecuted()
		{
			IStorage storage = this.storage.GetValue();
			if (storage != null)
			{
				storage.SetStringData(this.key, this.secure, this.text);
			}
			else
			{
				base.LogError("The input 'storage' has not been set.");
			}
			// SetAsDone runs on both paths, so a missing storage logs an error but does not stop
			// the graph from continuing past this node.
			base.SetAsDone();
		}
	}
}
