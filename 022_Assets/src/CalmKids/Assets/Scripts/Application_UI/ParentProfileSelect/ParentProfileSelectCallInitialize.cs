/*
 * Graph action node that takes a parent profile select from its input port, calls Initialize on
 * it, and completes; the class is declared public.
 */
using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Calls the Initialize in Parent Profile Select. (Node)
    /// </summary>
    [ScriptNode("Actions/ParentProfileSelect/ParentProfileSelect Initialize", "Calls the Initialize in Parent Profile Select.")]
    public sealed class ParentProfileSelectCallInitialize : ScriptAction
    {
        /// <summary>
        /// Parent Profile Select (API)
        /// </summary>
        [ScriptPort("parentProfileSelect", "The Parent Profile Select.")]
        private InputPort<ApplicationUI.ParentProfileSelect> parentProfileSelect = new InputPort<ApplicationUI.ParentProfileSelect>();

        protected override void OnExecuted()
        {
            // Read fresh on every execution.
            ApplicationUI.ParentProfileSelect parentProfileSelectInstance = parentProfileSelect.GetValue();

            // A missing instance skips Initialize silently while still letting the graph continue.
            if (parentProfileSelectInstance != null)
            {
                parentProfileSelectInstance.Initialize();
            }


            this.SetAsDone();
        }
    }
}
