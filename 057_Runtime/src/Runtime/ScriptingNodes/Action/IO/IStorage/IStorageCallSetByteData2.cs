/*
 * Script node that writes a slice of a byte buffer into a storage under a key, optionally flagged
 * as secure. It then completes without branching and does not report whether the write succeeded.
 */
using CalmScript;
using Utils.IO;

namespace Utils.ScriptingNodes
{
	[ScriptNode("Actions/Utils/IO/IStorage/IStorage Set Byte Data #2", "Sets the data of a specific key in this storage.")]
	internal sealed class IStorageCallSetByteData1 : ScriptAction
	{
		[ScriptPort("storage", "The storage.")]
		private InputPort<IStorage> storage = new InputPort<IStorage>();
		[ScriptPort("key", "The storage key.")]
		private InputPort<string> key = new InputPort<string>();
		[ScriptPort("secure", "If the data should be stored securely.")]
		private InputPort<bool> secure = new InputPort<bool>(false);
		[ScriptPort("data", "The data buffer.")]
		private InputPort<byte[]> data = new InputPort<byte[]>();
		/// <summary>
		/// Offset and count select the part of the data buffer to store. Both ports carry
		/// AllowOnlyPositive, and both are forwarded to SetByteData unchanged, together with the
		/// secure flag, which defaults to false.
		/// </summary>
		[AllowOnlyPositive]
		[ScriptPort("offset", "The offset in the data buffer.")]
		private InputPort<int> offset = new InputPort<int>();
		[AllowOnlyPositive]
		[ScriptPort("count", "The data byte count.")]
		private InputPort<int> count = new InputPort<int>();

		protected override void OnExecuted()
		{
			IStorage storage = this.storage.GetValue();
			if (storage != null)
			{
				storage.SetByteData(this.key, this.secure, this.data, this.offset, this.count);
			}
			else
			{
				base.LogError("The input 'storage' has not been set.");
			}
			base.SetAsDone();
		}
	}
}
