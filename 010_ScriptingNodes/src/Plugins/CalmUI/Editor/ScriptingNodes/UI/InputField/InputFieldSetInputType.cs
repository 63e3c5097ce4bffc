/*
 * Graph action node that writes the inputType input to a Unity UI InputField.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Set/Set InputField InputType", "Sets the input type on an Input Field.")]
    internal sealed class InputFieldSetInputType : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("inputType", "The input type value to set for the Input Field.")]
        private InputPort<InputField.InputType> inputType = new InputPort<InputField.InputType>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check, so the inputType port is not read and no
            // change is made.
            if (variable != null)
            {
                variable.inputType = this.inputType.GetValue();
            }

            // Completion is signalled whether or not the value was written.
            this.SetAsDone();
        }
    }
}
