/*
 * Script action node that clears ContentApplication's content user data store, if there is one,
 * and then completes.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentUserDataStore/ContentUserDataStore Clear", "Clears out everything in the content user data store.")]
	internal sealed class ContentUserDataStoreCallClear : ScriptAction
	{
		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
            IContentUserDataStore store = ContentApplication.ContentUserDataStore;
            // When no store exists, the clear is skipped and the node still completes normally.
            if(store != null)
            {
                store.Clear();
            }

            SetAsDone();
		}
	}
}
