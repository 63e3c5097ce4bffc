/*
 * Script action node that writes a float under a key into the content user data store, then
 * completes. The write is not persisted by this node; saving is done by the separate Save node.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentUserDataStore/ContentUserDataStore Set Float", "Sets the float value of a specific entry in the content user data store.")]
	internal sealed class ContentUserDataStoreCallSetFloat : ScriptAction
	{
		/* Ports. */

        [ScriptPort("key", "The store key.")]private InputPort<string> key = new InputPort<string>();
		[ScriptPort("value", "The value.")]private InputPort<float> value = new InputPort<float>();

		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
            IContentUserDataStore store = ContentApplication.ContentUserDataStore;
            // If there is no store, the value is dropped without any signal and the node completes
            // as usual.
            if(store != null)
            {
                // The value port is passed along with the key, and the store takes it from there.
                store.SetFloat(key, value);
            }

            SetAsDone();
		}
	}
}
