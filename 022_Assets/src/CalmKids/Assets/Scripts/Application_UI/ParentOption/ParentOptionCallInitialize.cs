/*
 * Graph action node that reads a parent option from its input port and runs its Initialize when
 * present, then completes.
 */
using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Calls the Initialize in Parent Option. (Node)
    /// </summary>
    [ScriptNode("Actions/ParentOption/ParentOption Initialize", "Calls the Initialize in Parent Option.")]
    internal sealed class ParentOptionCallInitialize : ScriptAction
    {
        /// <summary>
        /// Parent Option (API)
        /// </summary>
        [ScriptPort("parentOption", "The Parent Option.")]
        private InputPort<ApplicationUI.ParentOption> parentOption = new InputPort<ApplicationUI.ParentOption>();

        protected override void OnExecuted()
        {
            ApplicationUI.ParentOption parentOptionInstance = parentOption.GetValue();

            // No error is logged for a missing instance; the call is just skipped.
            if (parentOptionInstance != null)
            {
                parentOptionInstance.Initialize();
            }


            // Reached on both paths.
            this.SetAsDone();
        }
    }
}
