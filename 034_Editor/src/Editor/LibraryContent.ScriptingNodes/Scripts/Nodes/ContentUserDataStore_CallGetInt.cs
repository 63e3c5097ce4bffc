/*
 * Script action node that reads an integer from the content user data store by key and writes it
 * to the result port. The caller supplies a default for when the value cannot be read, and the
 * node then completes.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentUserDataStore/ContentUserDataStore Get Int", "Returns an integer value from the content user data store.")]
	internal sealed class ContentUserDataStoreCallGetInt : ScriptAction
	{
		/* Ports. */

		[ScriptPort("key", "The store key.")]private InputPort<string> key = new InputPort<string>();
		[ScriptPort("defaultValue", "The default value, if not found.")]private InputPort<int> defaultValue = new InputPort<int>();
		[ScriptPort("result", "The integer value.")]private OutputPort<int> result = new OutputPort<int>();

		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
            IContentUserDataStore store = ContentApplication.ContentUserDataStore;
            // A null store is checked first so that no lookup runs against a missing store.
            if(store != null)
            {
                // The default port is passed along, so for a key that is not found the store
                // decides the result using it.
                result.Value = store.GetInt(key, defaultValue);
            }
            else
            {
                // With no store, the default input is used directly. For example, a default of 5
                // gives a result of 5.
                result.Value = defaultValue.GetValue();
            }

            SetAsDone();
		}
	}
}
