/*
 * Graph action node that copies the line type of a Unity UI InputField to its lineType output
 * port.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Get/Get InputField LineType", "Gets the line type from an Input Field.")]
    internal sealed class InputFieldGetLineType : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("lineType", "The resulting line type from the Input Field.")]
        private OutputPort<InputField.LineType> result = new OutputPort<InputField.LineType>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field skips the read and takes the fallback branch.
            if (variable != null)
            {
                this.result.Value = variable.lineType;
            }
            else
            {
                // SingleLine is the fallback, so a missing field is treated downstream like a
                // single-line field.
                this.result.Value = InputField.LineType.SingleLine;
            }

            // Called after either branch, so graph flow continues even without a field.
            this.SetAsDone();
        }
    }
}
