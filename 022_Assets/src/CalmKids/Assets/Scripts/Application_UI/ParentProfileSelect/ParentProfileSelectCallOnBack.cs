/*
 * Graph action node that reads a parent profile select from its input port and calls its OnBack,
 * then completes.
 */
using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Calls the On Back in Parent Profile Select. (Node)
    /// </summary>
    [ScriptNode("Actions/ParentProfileSelect/ParentProfileSelect On Back", "Calls the On Back in Parent Profile Select.")]
    public sealed class ParentProfileSelectCallOnBack : ScriptAction
    {
        /// <summary>
        /// Parent Profile Select (API)
        /// </summary>
        [ScriptPort("parentProfileSelect", "The Parent Profile Select.")]
        private InputPort<ApplicationUI.ParentProfileSelect> parentProfileSelect = new InputPort<ApplicationUI.ParentProfileSelect>();

        protected override void OnExecuted()
        {
            ApplicationUI.ParentProfileSelect parentProfileSelectInstance = parentProfileSelect.GetValue();

            // No instance means no OnBack call and no error log.
            if (parentProfileSelectInstance != null)
            {
                parentProfileSelectInstance.OnBack();
            }


            // Completion always follows, so the next node runs whether or not OnBack was invoked.
            this.SetAsDone();
        }
    }
}
