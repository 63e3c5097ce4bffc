/*
 * Outputs whether a Toggle is checked, writing false when no Toggle is supplied, then calls
 * SetAsDone.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Action to get the is on from a Toggle.
    /// </summary>
    [ScriptNode("Actions/UI/Toggle/Get/Get Toggle IsOn", "Gets the is on from a Toggle.")]
    sealed class ToggleGetIsOn : ScriptAction
    {
        [ScriptPort("toggle", "The Toggle.")]
        readonly InputPort<global::UnityEngine.UI.Toggle> toggle = new InputPort<global::UnityEngine.UI.Toggle>();
        /// <summary>
        /// Exposed to scripts as isOn while the field is named result.
        /// </summary>
        [ScriptPort("isOn", "The resulting is on from the Toggle.")]
        readonly OutputPort<global::System.Boolean> result = new OutputPort<global::System.Boolean>();

        protected override void OnExecuted()
        {
            global::UnityEngine.UI.Toggle _cs_toggle = toggle.GetValue();
            if (_cs_toggle != null)
            {
                result.Value = _cs_toggle.isOn;
            }
            else
            {
                // default(Boolean) is false, so downstream a missing Toggle looks the same as an
                // unchecked one.
                result.Value = default(global::System.Boolean);
            }
            SetAsDone();
        }
    }
}
