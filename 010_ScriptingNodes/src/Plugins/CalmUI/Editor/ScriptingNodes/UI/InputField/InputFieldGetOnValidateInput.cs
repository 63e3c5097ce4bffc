/*
 * Graph action node that exposes the OnValidateInput delegate of a Unity UI InputField on its
 * onValidateInput output port.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Get/Get InputField OnValidateInput", "Gets the on validate input from an Input Field.")]
    internal sealed class InputFieldGetOnValidateInput : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("onValidateInput", "The resulting on validate input from the Input Field.")]
        private OutputPort<InputField.OnValidateInput> result = new OutputPort<InputField.OnValidateInput>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check, so the delegate is not read.
            if (variable != null)
            {
                this.result.Value = variable.onValidateInput;
            }
            else
            {
                // Null is the fallback, so anything that invokes the output delegate must check it
                // for null first.
                this.result.Value = null;
            }

            // Completion is signalled on both branches, so the graph continues whether or not a
            // delegate was found.
            this.SetAsDone();
        }
    }
}
