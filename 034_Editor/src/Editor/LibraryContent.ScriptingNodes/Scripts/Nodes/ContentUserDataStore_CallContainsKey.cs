/*
 * Branch node that checks whether the content user data store holds a given key. It continues on
 * the true branch when the key is found, and on the false branch when it is missing or there is no
 * store at all.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentUserDataStore/ContentUserDataStore Contains Key", "Returns if the content user data store contains a specific key.")]
	internal sealed class ContentUserDataStoreCallContainsKey : BranchScriptAction
	{
        /* Ports. */

        [ScriptPort("key", "The store key.")]private InputPort<string> key = new InputPort<string>();

		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
            IContentUserDataStore store = ContentApplication.ContentUserDataStore;
            // The store can be null, so it is checked before ContainsKey is called.
            if(store != null)
            {
                if(store.ContainsKey(key))
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                // A missing store is treated the same as a missing key, so this node cannot tell
                // the two cases apart.
                ExecuteOnFalse();
            }
		}
	}
}
