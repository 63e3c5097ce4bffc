/*
 * Script action node that writes the number of entries in the content user data store to an int
 * output, then completes.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentUserDataStore/Get/Get ContentUserDataStore Count", "Gets the count of entries in the content user data store.")]
	internal sealed class ContentUserDataStoreGetCount : ScriptAction
	{
		/* Ports. */
		
		[ScriptPort("count", "The count of entries in the content user data store.")]private OutputPort<int> count = new OutputPort<int>();

		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
            IContentUserDataStore store = ContentApplication.ContentUserDataStore;
            // The store is checked for null before its Count is read.
            if(store != null)
            {
                count.Value = store.Count;
            }
            else
            {
                // With no store the count is 0, the same value an empty store gives, so this
                // output alone cannot tell the two apart.
                count.Value = 0;
            }

            SetAsDone();
		}
	}
}
