/*
 * Graph action node that calls ActivateInputField on a Unity UI InputField.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/InputField Activate Input Field", "Calls the Activate Input Field in Input Field.")]
    internal sealed class InputFieldCallActivateInputField : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // For a null or destroyed field the call is skipped silently, with no warning.
            if (variable != null)
            {
                variable.ActivateInputField();
            }

            // Reached whether or not the call happened, so graph flow continues past a missing
            // field.
            this.SetAsDone();
        }
    }
}
