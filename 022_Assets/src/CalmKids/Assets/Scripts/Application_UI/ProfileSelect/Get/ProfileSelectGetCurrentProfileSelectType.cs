using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Gets the current profile select type from a Profile Select. (Node)
    /// </summary>
    [ScriptNode("Actions/ProfileSelect/Get/Get ProfileSelect CurrentProfileSelectType", "Gets the current profile select type from a Profile Select.")]
    public sealed class ProfileSelectGetCurrentProfileSelectType : ScriptAction
    {
        /// <summary>
        /// Profile Select (API)
        /// </summary>
        [ScriptPort("profileSelect", "The Profile Select.")]
        private InputPort<ApplicationUI.ProfileSelect> profileSelect = new InputPort<ApplicationUI.ProfileSelect>();

        /// <summary>
        /// The current profile select type variable of type current profile select type on Profile Select.
        /// </summary>
        [ScriptPort("currentProfileSelectType", "The resulting current profile select type from the Profile Select.")]
        private OutputPort<ApplicationUI.ProfileSelect.ProfileSelectType> result = new OutputPort<ApplicationUI.ProfileSelect.ProfileSelectType>();

        protected override void OnExecuted()
        {
            ApplicationUI.ProfileSelect profileSelectInstance = profileSelect.GetValue();

            if (profileSelectInstance != null)
            {
                result.Value = profileSelectInstance.CurrentProfileSelectType;
            }
            else
            {
                 LogError("Instance 'profileSelect' is null!");
                result.Value = ApplicationUI.ProfileSelect.ProfileSelectType.None;
            }
            SetAsDone();
        }
    }
}
