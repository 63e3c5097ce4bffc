/*
 * Script action node that writes a string under a key into the content user data store, then
 * completes. The text input may be null, and a null value is stored as an empty string.
 */
using System;
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentUserDataStore/ContentUserDataStore Set String", "Sets the string value of a specific entry in the content user data store.")]
	internal sealed class ContentUserDataStoreCallSetString : ScriptAction
	{
		/* Ports. */

        [ScriptPort("key", "The store key.")]private InputPort<string> key = new InputPort<string>();
		/// <summary>
		/// AllowNull marks this input as allowed to hold null. The null case is handled below.
		/// </summary>
		[ScriptPort("text", "The text.")] [AllowNull]private InputPort<string> text = new InputPort<string>();

		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
            IContentUserDataStore store = ContentApplication.ContentUserDataStore;
            // With no store, the text is never read and nothing is written.
            if(store != null)
            {
                string textValue = text.GetValue();
                // A null text is replaced with string.Empty before it is written. For example, a
                // null input and an input of "" both end up stored as "".
                store.SetString(key, textValue != null ? textValue : string.Empty);
            }

            SetAsDone();
		}
	}
}
