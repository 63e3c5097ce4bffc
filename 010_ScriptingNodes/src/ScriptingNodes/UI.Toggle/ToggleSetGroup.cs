/*
 * Assigns the ToggleGroup from the group input to a Toggle when one is supplied, and calls
 * SetAsDone whether or not it was.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Action to set the group on a Toggle.
    /// </summary>
    [ScriptNode("Actions/UI/Toggle/Set/Set Toggle Group", "Sets the group on a Toggle.")]
    sealed class ToggleSetGroup : ScriptAction
    {
        [ScriptPort("toggle", "The Toggle.")]
        readonly InputPort<global::UnityEngine.UI.Toggle> toggle = new InputPort<global::UnityEngine.UI.Toggle>();
        [ScriptPort("group", "The group value to set for the Toggle.")]
        readonly InputPort<global::UnityEngine.UI.ToggleGroup> group = new InputPort<global::UnityEngine.UI.ToggleGroup>();

        protected override void OnExecuted()
        {
            global::UnityEngine.UI.Toggle _cs_toggle = toggle.GetValue();
            if (_cs_toggle != null)
            {
                // The port value is assigned as read, and the group port is read only when a
                // Toggle is present.
                _cs_toggle.group = group.GetValue();
            }
            SetAsDone();
        }
    }
}
