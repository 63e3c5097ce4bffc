/*
 * Branch node that tries to read an integer by key from the content user data store. It writes the
 * value to an output port and continues on the true branch on success. When the key is missing or
 * there is no store, it writes 0 and continues on the false branch.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentUserDataStore/ContentUserDataStore Try Get Int", "Calls the Try Get Int in content user data store.")]
	internal sealed class ContentUserDataStoreCallTryGetInt : BranchScriptAction
	{
		/* Ports. */

        [ScriptPort("key", "The key parameter.")]private InputPort<string> key = new InputPort<string>();
        [ScriptPort("value", "The output value value.")]private OutputPort<int> value = new OutputPort<int>();

		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
            IContentUserDataStore store = ContentApplication.ContentUserDataStore;
            if(store != null)
            {
                int intValue;
                // TryGetInt returns whether the read worked and delivers the value through
                // intValue.
                bool tryGetResult = store.TryGetInt(key, out intValue);

                // On failure the output is forced to 0, regardless of what the out argument
                // contains.
                value.Value = tryGetResult ? intValue : 0;

                // The output is set before branching, so it is already set when either branch
                // runs.
                if(tryGetResult)
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                // A missing store yields 0 and the false branch, the same result as an absent key.
                value.Value = 0;

                ExecuteOnFalse();
            }
		}
	}
}
