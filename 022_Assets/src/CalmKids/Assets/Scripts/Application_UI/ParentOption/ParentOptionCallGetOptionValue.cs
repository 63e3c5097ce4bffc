using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Calls the Get Option Value in Parent Option. (Node)
    /// </summary>
    [ScriptNode("Actions/ParentOption/ParentOption Get Option Value", "Calls the Get Option Value in Parent Option.")]
    internal sealed class ParentOptionCallGetOptionValue : BranchScriptAction
    {
        /// <summary>
        /// Parent Option (API)
        /// </summary>
        [ScriptPort("parentOption", "The Parent Option.")]
        private InputPort<ApplicationUI.ParentOption> parentOption = new InputPort<ApplicationUI.ParentOption>();

        /// <summary>
        /// The index to call GetOptionValue in Parent Option.
        /// </summary>
        [ScriptPort("index", "The index.")]
        private InputPort<int> index = new InputPort<int>();

        protected override void OnExecuted()
        {
            ApplicationUI.ParentOption parentOptionInstance = parentOption.GetValue();
            int indexInstance = index.GetValue();

            if (parentOptionInstance != null)
            {
                if (parentOptionInstance.GetOptionValue(indexInstance))
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                ExecuteOnFalse();
            }
        }
    }
}
