/*
 * Graph action node that assigns the onEndEdit input, a SubmitEvent, as the end-edit event of a
 * Unity UI InputField.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Set/Set InputField OnEndEdit", "Sets the on end edit on an Input Field.")]
    internal sealed class InputFieldSetOnEndEdit : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("onEndEdit", "The on end edit value to set for the Input Field.")]
        private InputPort<InputField.SubmitEvent> onEndEdit = new InputPort<InputField.SubmitEvent>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check, so the event port is not read.
            if (variable != null)
            {
                // Whatever the port yields, null included, is assigned as is, with no check in
                // this node.
                variable.onEndEdit = this.onEndEdit.GetValue();
            }

            this.SetAsDone();
        }
    }
}
