/*
 * Graph action node that assigns the onValueChange input, an OnChangeEvent, to a Unity UI
 * InputField.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Set/Set InputField OnValueChange", "Sets the on value change on an Input Field.")]
    internal sealed class InputFieldSetOnValueChange : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("onValueChange", "The on value change value to set for the Input Field.")]
        private InputPort<InputField.OnChangeEvent> onValueChange = new InputPort<InputField.OnChangeEvent>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check, so the event port is not read.
            if (variable != null)
            {
                // The port is named onValueChange, but it writes the onValueChanged property, and
                // the value is assigned without a null check.
                variable.onValueChanged = this.onValueChange.GetValue();
            }

            this.SetAsDone();
        }
    }
}
