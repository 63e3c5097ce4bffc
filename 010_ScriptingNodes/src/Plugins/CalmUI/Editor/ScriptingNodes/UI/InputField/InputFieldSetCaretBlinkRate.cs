/*
 * Graph action node that writes the caretBlinkRate float input to a Unity UI InputField.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Set/Set InputField CaretBlinkRate", "Sets the caret blink rate on an Input Field.")]
    internal sealed class InputFieldSetCaretBlinkRate : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("caretBlinkRate", "The caret blink rate value to set for the Input Field.")]
        private InputPort<float> caretBlinkRate = new InputPort<float>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check, so the rate port is not read and the
            // field is left untouched.
            if (variable != null)
            {
                // The value is passed straight through, with no range check in this node.
                variable.caretBlinkRate = this.caretBlinkRate.GetValue();
            }

            this.SetAsDone();
        }
    }
}
