using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Calls the On Toggle in Parent Option. (Node)
    /// </summary>
    [ScriptNode("Actions/ParentOption/ParentOption On Toggle", "Calls the On Toggle in Parent Option.")]
    internal sealed class ParentOptionCallOnToggle : ScriptAction
    {
        /// <summary>
        /// Parent Option (API)
        /// </summary>
        [ScriptPort("parentOption", "The Parent Option.")]
        private InputPort<ApplicationUI.ParentOption> parentOption = new InputPort<ApplicationUI.ParentOption>();

        /// <summary>
        /// The index to call OnToggle in Parent Option.
        /// </summary>
        [ScriptPort("index", "The index.")]
        private InputPort<int> index = new InputPort<int>();

        protected override void OnExecuted()
        {
            ApplicationUI.ParentOption parentOptionInstance = parentOption.GetValue();
            int indexInstance = index.GetValue();

            if (parentOptionInstance != null)
            {
                parentOptionInstance.OnToggle(indexInstance);
            }


            this.SetAsDone();
        }
    }
}
