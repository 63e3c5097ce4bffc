/*
 * Graph action node that copies the content type of a Unity UI InputField to its contentType
 * output port.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Get/Get InputField ContentType", "Gets the content type from an Input Field.")]
    internal sealed class InputFieldGetContentType : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("contentType", "The resulting content type from the Input Field.")]
        private OutputPort<InputField.ContentType> result = new OutputPort<InputField.ContentType>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field skips the property read and takes the fallback branch
            // instead.
            if (variable != null)
            {
                this.result.Value = variable.contentType;
            }
            else
            {
                // Standard is the fallback, so a missing field looks the same as a field whose
                // content type really is Standard.
                this.result.Value = InputField.ContentType.Standard;
            }

            // Runs on both branches so that graph execution always moves past this node.
            this.SetAsDone();
        }
    }
}
