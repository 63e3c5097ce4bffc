/*
 * Script action node that writes an integer under a key into the content user data store, then
 * completes. Persisting the change is left to the separate Save node.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentUserDataStore/ContentUserDataStore Set Int", "Sets the integer value of a specific entry in the content user data store.")]
	internal sealed class ContentUserDataStoreCallSetInt : ScriptAction
	{
		/* Ports. */

        [ScriptPort("key", "The store key.")]private InputPort<string> key = new InputPort<string>();
		[ScriptPort("value", "The value.")]private InputPort<int> value = new InputPort<int>();

		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
            IContentUserDataStore store = ContentApplication.ContentUserDataStore;
            // If there is no store, the write is skipped and the node still completes, so the
            // graph gets no sign that nothing was stored.
            if(store != null)
            {
                // The key and value ports are passed to SetInt, and the store performs the write.
                store.SetInt(key, value);
            }

            SetAsDone();
		}
	}
}
