/*
 * Graph action node that copies the current text of a Unity UI InputField to its text output port.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Get/Get InputField Text", "Gets the text from an Input Field.")]
    internal sealed class InputFieldGetText : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("text", "The resulting text from the Input Field.")]
        private OutputPort<string> result = new OutputPort<string>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check and takes the fallback branch.
            if (variable != null)
            {
                this.result.Value = variable.text;
            }
            else
            {
                // The fallback is null, not an empty string, so downstream string operations must
                // allow for null when no field is given.
                this.result.Value = null;
            }

            // Completion is signalled on both branches.
            this.SetAsDone();
        }
    }
}
