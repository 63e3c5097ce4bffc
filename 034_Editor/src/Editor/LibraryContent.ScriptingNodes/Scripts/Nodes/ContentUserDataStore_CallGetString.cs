/*
 * Script action node that reads a string from the content user data store by key and writes it to
 * the result port, then completes. Unlike the int and float readers, it takes no default input.
 */
using System;
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentUserDataStore/ContentUserDataStore Get String", "Returns a string from the content user data store.")]
	internal sealed class ContentUserDataStoreCallGetString : ScriptAction
	{
		/* Ports. */

		[ScriptPort("key", "The store key.")]private InputPort<string> key = new InputPort<string>();
        [ScriptPort("result", "The string value.")]private OutputPort<string> result = new OutputPort<string>();

		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
        {
            IContentUserDataStore store = ContentApplication.ContentUserDataStore;
            if(store != null)
            {
                // For a key that is not present, the result is whatever GetString returns for it.
                result.Value = store.GetString(key);
            }
            else
            {
                // With no store, the result is null rather than an empty string, so downstream
                // nodes may receive null.
                result.Value = null;
            }

            SetAsDone();
		}
	}
}
