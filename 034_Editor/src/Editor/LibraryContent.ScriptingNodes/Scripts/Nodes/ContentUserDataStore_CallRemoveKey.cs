/*
 * Branch node that removes a key from the content user data store. It continues on the true branch
 * when RemoveKey returns true, and on the false branch when RemoveKey returns false or there is no
 * store.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentUserDataStore/ContentUserDataStore Remove Key", "Removes a entry from the content user data store with a specific key.")]
	internal sealed class ContentUserDataStoreCallRemoveKey : BranchScriptAction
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
            if(store != null)
            {
                // The branch follows RemoveKey's return value directly.
                if(store.RemoveKey(key))
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                // A missing store takes the false branch, the same path RemoveKey's false result
                // takes, so the two cases cannot be told apart here.
                ExecuteOnFalse();
            }
		}
	}
}
