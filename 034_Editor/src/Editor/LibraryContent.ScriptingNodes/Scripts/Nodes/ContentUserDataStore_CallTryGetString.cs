/*
 * Branch node that tries to read a string by key from the content user data store. It writes the
 * string to an output port and continues on the true branch on success. When the lookup fails or
 * there is no store, it writes null and continues on the false branch.
 */
using System;
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentUserDataStore/ContentUserDataStore Try Get String", "Calls the Try Get String in content user data store.")]
	internal sealed class ContentUserDataStoreCallTryGetString : BranchScriptAction
	{
		/* Ports. */

        [ScriptPort("key", "The key parameter.")]private InputPort<string> key = new InputPort<string>();
        [ScriptPort("text", "The output text value.")]private OutputPort<string> text = new OutputPort<string>();

		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
        protected override void OnExecuted()
		{

            IContentUserDataStore store = ContentApplication.ContentUserDataStore;
            if(store != null)
            {
                string stringValue;
                // TryGetString reports success and supplies the string through stringValue.
                bool tryGetResult = store.TryGetString(key, out stringValue);

                // On failure the output becomes null, not an empty string, even if the out
                // argument was filled with something else. Downstream nodes should expect null on
                // the false branch.
                text.Value = tryGetResult ? stringValue : null;

                // The output is assigned before the branch is taken, so it is already set when
                // either branch runs.
                if(tryGetResult)
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                // A missing store also produces null and the false branch, matching the
                // missing-key case.
                text.Value = null;
                
                ExecuteOnFalse();
            }
		}
	}
}
