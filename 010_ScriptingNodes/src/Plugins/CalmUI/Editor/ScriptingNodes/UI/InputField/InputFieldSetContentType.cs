/*
 * Graph action node that writes the contentType input to a Unity UI InputField.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Set/Set InputField ContentType", "Sets the content type on an Input Field.")]
    internal sealed class InputFieldSetContentType : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("contentType", "The content type value to set for the Input Field.")]
        private InputPort<InputField.ContentType> contentType = new InputPort<InputField.ContentType>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check, so the contentType port is not read and
            // no change is made.
            if (variable != null)
            {
                variable.contentType = this.contentType.GetValue();
            }

            // Completion is signalled whether or not the value was written.
            this.SetAsDone();
        }
    }
}
