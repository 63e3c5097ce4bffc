/*
 * Graph action node that assigns the onValidateInput delegate input to a Unity UI InputField.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Set/Set InputField OnValidateInput", "Sets the on validate input on an Input Field.")]
    internal sealed class InputFieldSetOnValidateInput : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("onValidateInput", "The on validate input value to set for the Input Field.")]
        private InputPort<InputField.OnValidateInput> onValidateInput = new InputPort<InputField.OnValidateInput>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check, so the delegate port is not read and the
            // field keeps its current validator.
            if (variable != null)
            {
                // A null delegate from the port is assigned as is; this node does not filter it.
                variable.onValidateInput = this.onValidateInput.GetValue();
            }

            this.SetAsDone();
        }
    }
}
