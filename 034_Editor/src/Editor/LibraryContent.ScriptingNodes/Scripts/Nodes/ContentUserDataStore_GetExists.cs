/*
 * Branch node that takes the true branch when ContentApplication currently has a content user data
 * store, and the false branch when it does not.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
    [ScriptNodeAttribute("Actions/LibraryContent/ContentUserDataStore/Get/Get ContentUserDataStore Exists", "Gets if the content user data store exists.")]
	internal sealed class ContentUserDataStoreGetExists : BranchScriptAction
	{
		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
            // The store is looked up on every execution, so the branch reflects its current state.
            if(ContentApplication.ContentUserDataStore != null)
                ExecuteOnTrue();
            else
                ExecuteOnFalse();
		}
	}
}
