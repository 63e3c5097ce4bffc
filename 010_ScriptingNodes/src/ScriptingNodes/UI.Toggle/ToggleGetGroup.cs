/*
 * Outputs the ToggleGroup a Toggle belongs to, or null when no Toggle is supplied, and then calls
 * SetAsDone.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Action to get the group from a Toggle.
    /// </summary>
    [ScriptNode("Actions/UI/Toggle/Get/Get Toggle Group", "Gets the group from a Toggle.")]
    sealed class ToggleGetGroup : ScriptAction
    {
        [ScriptPort("toggle", "The Toggle.")]
        readonly InputPort<global::UnityEngine.UI.Toggle> toggle = new InputPort<global::UnityEngine.UI.Toggle>();
        /// <summary>
        /// Exposed to scripts as group though the field is named result.
        /// </summary>
        [ScriptPort("group", "The resulting group from the Toggle.")]
        readonly OutputPort<global::UnityEngine.UI.ToggleGroup> result = new OutputPort<global::UnityEngine.UI.ToggleGroup>();

        protected override void OnExecuted()
        {
            global::UnityEngine.UI.Toggle _cs_toggle = toggle.GetValue();
            if (_cs_toggle != null)
            {
                // A Toggle that is in no group also gives null, so a null output can mean either
                // case.
                result.Value = _cs_toggle.group;
            }
            else
            {
                result.Value = default(global::UnityEngine.UI.ToggleGroup);
            }
            SetAsDone();
        }
    }
}
