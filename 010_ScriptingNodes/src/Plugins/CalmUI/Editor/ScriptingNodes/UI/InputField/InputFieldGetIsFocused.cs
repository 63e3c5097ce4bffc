/*
 * Graph action node that reports whether a Unity UI InputField currently has focus, on the
 * isFocused output port.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Get/Get InputField IsFocused", "Gets the is focused from an Input Field.")]
    internal sealed class InputFieldGetIsFocused : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("isFocused", "The resulting is focused from the Input Field.")]
        private OutputPort<bool> result = new OutputPort<bool>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field skips the property read entirely.
            if (variable != null)
            {
                this.result.Value = variable.isFocused;
            }
            else
            {
                // A missing field reads as not focused, so false means either "no field" or "field
                // not focused".
                this.result.Value = false;
            }

            // Completion is signalled on both paths.
            this.SetAsDone();
        }
    }
}
