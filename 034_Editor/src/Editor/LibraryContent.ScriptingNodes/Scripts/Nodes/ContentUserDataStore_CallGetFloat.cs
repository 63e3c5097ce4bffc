/*
 * Script action node that reads a float from the content user data store by key and writes it to
 * the result port. The caller supplies a default for when the value cannot be read, and the node
 * then completes.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentUserDataStore/ContentUserDataStore Get Float", "Returns a float value from the content user data store.")]
	internal sealed class ContentUserDataStoreCallGetFloat : ScriptAction
	{
		/* Ports. */

		[ScriptPort("key", "The store key.")]private InputPort<string> key = new InputPort<string>();
		[ScriptPort("defaultValue", "The default value, if not found.")]private InputPort<float> defaultValue = new InputPort<float>();
		[ScriptPort("result", "The float value.")]private OutputPort<float> result = new OutputPort<float>();

		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
            IContentUserDataStore store = ContentApplication.ContentUserDataStore;
            // The store may be absent, so it is checked before any lookup.
            if(store != null)
            {
                // When the key is not found, the store decides the returned value from the default
                // passed in.
                result.Value = store.GetFloat(key, defaultValue);
            }
            else
            {
                // With no store, the default input is used directly. For example, a default of 2.5
                // gives a result of 2.5.
                result.Value = defaultValue.GetValue();
            }

            SetAsDone();
		}
	}
}
