/*
 * Graph action node that copies the touch screen keyboard type of a Unity UI InputField to its
 * keyboardType output port.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Get/Get InputField KeyboardType", "Gets the keyboard type from an Input Field.")]
    internal sealed class InputFieldGetKeyboardType : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("keyboardType", "The resulting keyboard type from the Input Field.")]
        private OutputPort<TouchScreenKeyboardType> result = new OutputPort<TouchScreenKeyboardType>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check and the fallback value is used instead.
            if (variable != null)
            {
                this.result.Value = variable.keyboardType;
            }
            else
            {
                // TouchScreenKeyboardType.Default is the fallback, so it also stands for "no field
                // supplied".
                this.result.Value = TouchScreenKeyboardType.Default;
            }

            // Reached on both branches, so the node always completes.
            this.SetAsDone();
        }
    }
}
