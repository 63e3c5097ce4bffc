/*
 * Checks or unchecks a Toggle from the boolean isOn input when a Toggle is supplied, then calls
 * SetAsDone.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Action to set the is on on a Toggle.
    /// </summary>
    [ScriptNode("Actions/UI/Toggle/Set/Set Toggle IsOn", "Sets the is on on a Toggle.")]
    sealed class ToggleSetIsOn : ScriptAction
    {
        [ScriptPort("toggle", "The Toggle.")]
        readonly InputPort<global::UnityEngine.UI.Toggle> toggle = new InputPort<global::UnityEngine.UI.Toggle>();
        [ScriptPort("isOn", "The is on value to set for the Toggle.")]
        readonly InputPort<global::System.Boolean> isOn = new InputPort<global::System.Boolean>();

        protected override void OnExecuted()
        {
            global::UnityEngine.UI.Toggle _cs_toggle = toggle.GetValue();
            if (_cs_toggle != null)
            {
                // Unity's isOn setter raises the Toggle's onValueChanged listeners only when the
                // state actually changes, so assigning the current value triggers nothing.
                _cs_toggle.isOn = isOn.GetValue();
            }
            SetAsDone();
        }
    }
}
