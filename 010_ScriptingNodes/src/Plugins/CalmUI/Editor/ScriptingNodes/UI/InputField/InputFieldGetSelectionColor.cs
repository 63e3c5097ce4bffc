/*
 * Graph action node that copies the selection highlight color of a Unity UI InputField to its
 * selectionColor output port.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Get/Get InputField SelectionColor", "Gets the selection color from an Input Field.")]
    internal sealed class InputFieldGetSelectionColor : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("selectionColor", "The resulting selection color from the Input Field.")]
        private OutputPort<Color> result = new OutputPort<Color>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check and skips the property read.
            if (variable != null)
            {
                this.result.Value = variable.selectionColor;
            }
            else
            {
                // Color.clear is (0, 0, 0, 0), so a missing field yields a fully transparent black
                // rather than an error.
                this.result.Value = Color.clear;
            }

            // Completion is signalled on both branches.
            this.SetAsDone();
        }
    }
}
