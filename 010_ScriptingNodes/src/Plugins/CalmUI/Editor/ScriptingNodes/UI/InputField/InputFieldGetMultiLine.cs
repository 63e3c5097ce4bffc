/*
 * Graph action node that reports whether a Unity UI InputField is multi-line, on the multiLine
 * output port.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Get/Get InputField MultiLine", "Gets the multi line from an Input Field.")]
    internal sealed class InputFieldGetMultiLine : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("multiLine", "The resulting multi line from the Input Field.")]
        private OutputPort<bool> result = new OutputPort<bool>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check and skips the property read.
            if (variable != null)
            {
                this.result.Value = variable.multiLine;
            }
            else
            {
                // False is the fallback, so a missing field reads the same as a single-line field.
                this.result.Value = false;
            }

            // Completion is signalled on both branches.
            this.SetAsDone();
        }
    }
}
