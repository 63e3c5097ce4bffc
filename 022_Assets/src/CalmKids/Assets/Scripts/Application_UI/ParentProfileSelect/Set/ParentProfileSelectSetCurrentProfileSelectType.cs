using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Sets the current profile select type on a Parent Profile Select. (Node)
    /// </summary>
    [ScriptNode("Actions/ParentProfileSelect/Set/Set ParentProfileSelect CurrentProfileSelectType", "Sets the current profile select type on a Parent Profile Select.")]
    public sealed class ParentProfileSelectSetCurrentProfileSelectType : ScriptAction
    {
        /// <summary>
        /// Parent Profile Select (API)
        /// </summary>
        [ScriptPort("parentProfileSelect", "The Parent Profile Select.")]
        private InputPort<ApplicationUI.ParentProfileSelect> parentProfileSelect = new InputPort<ApplicationUI.ParentProfileSelect>();

        /// <summary>
        /// The current profile select type value to set for the Parent Profile Select.
        /// </summary>
        [ScriptPort("currentProfileSelectType", "The current profile select type value to set for the Parent Profile Select.")]
        private InputPort<ApplicationUI.ParentProfileSelect.ProfileSelectType> currentProfileSelectType = new InputPort<ApplicationUI.ParentProfileSelect.ProfileSelectType>();

        protected override void OnExecuted()
        {
            ApplicationUI.ParentProfileSelect parentProfileSelectInstance = parentProfileSelect.GetValue();

            if (parentProfileSelectInstance != null)
            {
                parentProfileSelectInstance.CurrentProfileSelectType = currentProfileSelectType.GetValue();
            }
            else
            {
                LogError("Instance 'parentProfileSelect' is null!");
            }

            this.SetAsDone();
        }
    }
}
