/*
 * Graph action node that publishes the placeholder Graphic of a Unity UI InputField on its
 * placeholder output port.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Get/Get InputField Placeholder", "Gets the placeholder from an Input Field.")]
    internal sealed class InputFieldGetPlaceholder : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("placeholder", "The resulting placeholder from the Input Field.")]
        private OutputPort<Graphic> result = new OutputPort<Graphic>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check and takes the fallback branch.
            if (variable != null)
            {
                this.result.Value = variable.placeholder;
            }
            else
            {
                // Null is the fallback, so a null output can mean either that no field was
                // supplied or that the field has no placeholder.
                this.result.Value = null;
            }

            // Completion is signalled on both branches.
            this.SetAsDone();
        }
    }
}
