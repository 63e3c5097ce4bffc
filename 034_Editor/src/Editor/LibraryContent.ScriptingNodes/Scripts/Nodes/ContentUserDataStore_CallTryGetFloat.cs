/*
 * Branch node that tries to read a float by key from the content user data store. It writes the
 * value to an output port and continues on the true branch on success. When the key is missing or
 * there is no store, it writes 0.0 and continues on the false branch.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentUserDataStore/ContentUserDataStore Try Get Float", "Calls the Try Get Float in content user data store.")]
	internal sealed class ContentUserDataStoreCallTryGetFloat : BranchScriptAction
	{
		/* Ports. */

        [ScriptPort("key", "The key parameter.")]private InputPort<string> key = new InputPort<string>();
        [ScriptPort("value", "The output value value.")]private OutputPort<float> value = new OutputPort<float>();

		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
            IContentUserDataStore store = ContentApplication.ContentUserDataStore;
            if(store != null)
            {
                float floatValue;
                // TryGetFloat both reports success and fills floatValue through its out parameter.
                bool tryGetResult = store.TryGetFloat(key, out floatValue);

                // On a miss the output is set to 0.0 rather than left with whatever the out
                // argument held.
                value.Value = tryGetResult ? floatValue : 0.0f;

                // The output is assigned before the branch is chosen, so it is already set when
                // either branch runs.
                if(tryGetResult)
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                // A missing store also produces 0.0 and the false branch, exactly like a missing
                // key.
                value.Value = 0.0f;

                ExecuteOnFalse();
            }
		}
	}
}
