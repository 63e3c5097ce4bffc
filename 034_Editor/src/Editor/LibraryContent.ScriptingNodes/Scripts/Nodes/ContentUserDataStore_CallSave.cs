/*
 * Branch node that asks the content user data store to save itself. It continues on the true
 * branch when Save reports success, and on the false branch when saving fails or no store exists.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentUserDataStore/ContentUserDataStore Save", "Attempts to save the content user data store.")]
	internal sealed class ContentUserDataStoreCallSave : BranchScriptAction
	{
		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
            IContentUserDataStore store = ContentApplication.ContentUserDataStore;
            if(store != null)
            {
                // Only Save's own return value chooses the branch.
                if(store.Save())
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                // With no store there is nothing to save, so the false branch is taken.
                ExecuteOnFalse();
            }
		}
	}
}
