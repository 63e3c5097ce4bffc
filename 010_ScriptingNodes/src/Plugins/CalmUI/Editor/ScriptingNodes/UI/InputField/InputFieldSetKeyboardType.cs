/*
 * Graph action node that writes the keyboardType input, a TouchScreenKeyboardType, to a Unity UI
 * InputField.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Set/Set InputField KeyboardType", "Sets the keyboard type on an Input Field.")]
    internal sealed class InputFieldSetKeyboardType : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("keyboardType", "The keyboard type value to set for the Input Field.")]
        private InputPort<TouchScreenKeyboardType> keyboardType = new InputPort<TouchScreenKeyboardType>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check, so the keyboardType port is not read and
            // nothing changes.
            if (variable != null)
            {
                variable.keyboardType = this.keyboardType.GetValue();
            }

            // Completion is signalled whether or not the value was written.
            this.SetAsDone();
        }
    }
}
