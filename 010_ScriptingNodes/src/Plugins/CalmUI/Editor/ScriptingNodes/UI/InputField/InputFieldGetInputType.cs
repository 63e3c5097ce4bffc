/*
 * Graph action node that copies the input type of a Unity UI InputField to its inputType output
 * port.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Get/Get InputField InputType", "Gets the input type from an Input Field.")]
    internal sealed class InputFieldGetInputType : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("inputType", "The resulting input type from the Input Field.")]
        private OutputPort<InputField.InputType> result = new OutputPort<InputField.InputType>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // Both a null field and a destroyed field fail this check and fall through to the
            // default.
            if (variable != null)
            {
                this.result.Value = variable.inputType;
            }
            else
            {
                // Standard is the fallback, so downstream logic sees a missing field as a
                // standard-input field.
                this.result.Value = InputField.InputType.Standard;
            }

            // Called on both branches, so the node completes whether or not a field was supplied.
            this.SetAsDone();
        }
    }
}
