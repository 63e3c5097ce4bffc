/*
 * Graph action node that exposes the value-change event of a Unity UI InputField on its
 * onValueChange output port.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Get/Get InputField OnValueChange", "Gets the on value change from an Input Field.")]
    internal sealed class InputFieldGetOnValueChange : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("onValueChange", "The resulting on value change from the Input Field.")]
        private OutputPort<InputField.OnChangeEvent> result = new OutputPort<InputField.OnChangeEvent>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check, so no event object is read from it.
            if (variable != null)
            {
                // The output port is named onValueChange, but the value is read from the
                // onValueChanged property.
                this.result.Value = variable.onValueChanged;
            }
            else
            {
                // Null is the fallback, so downstream listener wiring must allow for no event.
                this.result.Value = null;
            }

            this.SetAsDone();
        }
    }
}
