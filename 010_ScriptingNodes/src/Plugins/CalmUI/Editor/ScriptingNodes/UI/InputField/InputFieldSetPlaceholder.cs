/*
 * Graph action node that assigns the placeholder Graphic input to a Unity UI InputField.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Set/Set InputField Placeholder", "Sets the placeholder on an Input Field.")]
    internal sealed class InputFieldSetPlaceholder : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("placeholder", "The placeholder value to set for the Input Field.")]
        private InputPort<Graphic> placeholder = new InputPort<Graphic>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check, so the placeholder port is not read and
            // nothing changes.
            if (variable != null)
            {
                // A null Graphic from the port is assigned as is, with no check in this node.
                variable.placeholder = this.placeholder.GetValue();
            }

            this.SetAsDone();
        }
    }
}
