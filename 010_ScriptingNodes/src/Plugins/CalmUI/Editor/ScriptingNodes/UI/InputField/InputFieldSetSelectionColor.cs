/*
 * Graph action node that writes the selectionColor input to the selection highlight color of a
 * Unity UI InputField.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Set/Set InputField SelectionColor", "Sets the selection color on an Input Field.")]
    internal sealed class InputFieldSetSelectionColor : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("selectionColor", "The selection color value to set for the Input Field.")]
        private InputPort<Color> selectionColor = new InputPort<Color>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check, so the color port is not read and the
            // field keeps its color.
            if (variable != null)
            {
                variable.selectionColor = this.selectionColor.GetValue();
            }

            // Completion is signalled whether or not the color was written.
            this.SetAsDone();
        }
    }
}
