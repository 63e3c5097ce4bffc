using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Gets the current profile select type from a Parent Profile Select. (Node)
    /// </summary>
    [ScriptNode("Actions/ParentProfileSelect/Get/Get ParentProfileSelect CurrentProfileSelectType", "Gets the current profile select type from a Parent Profile Select.")]
    public sealed class ParentProfileSelectGetCurrentProfileSelectType : ScriptAction
    {
        /// <summary>
        /// Parent Profile Select (API)
        /// </summary>
        [ScriptPort("parentProfileSelect", "The Parent Profile Select.")]
        private InputPort<ApplicationUI.ParentProfileSelect> parentProfileSelect = new InputPort<ApplicationUI.ParentProfileSelect>();

        /// <summary>
        /// The current profile select type variable of type current profile select type on Parent Profile Select.
        /// </summary>
        [ScriptPort("currentProfileSelectType", "The resulting current profile select type from the Parent Profile Select.")]
        private OutputPort<ApplicationUI.ParentProfileSelect.ProfileSelectType> result = new OutputPort<ApplicationUI.ParentProfileSelect.ProfileSelectType>();

        protected override void OnExecuted()
        {
            ApplicationUI.ParentProfileSelect parentProfileSelectInstance = parentProfileSelect.GetValue();

            if (parentProfileSelectInstance != null)
            {
                result.Value = parentProfileSelectInstance.CurrentProfileSelectType;
            }
            else
            {
                 LogError("Instance 'parentProfileSelect' is null!");
                result.Value = ApplicationUI.ParentProfileSelect.ProfileSelectType.None;
            }
            SetAsDone();
        }
    }
}
