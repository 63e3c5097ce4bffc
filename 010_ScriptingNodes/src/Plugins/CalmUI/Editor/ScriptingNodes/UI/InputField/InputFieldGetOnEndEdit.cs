/*
 * Graph action node that exposes the end-edit SubmitEvent of a Unity UI InputField on its
 * onEndEdit output port.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Get/Get InputField OnEndEdit", "Gets the on end edit from an Input Field.")]
    internal sealed class InputFieldGetOnEndEdit : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("onEndEdit", "The resulting on end edit from the Input Field.")]
        private OutputPort<InputField.SubmitEvent> result = new OutputPort<InputField.SubmitEvent>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check, so no event object is read from it.
            if (variable != null)
            {
                this.result.Value = variable.onEndEdit;
            }
            else
            {
                // Null is the fallback, so nodes that add listeners to this output receive null
                // when no field was given and must allow for it.
                this.result.Value = null;
            }

            // Completion is signalled on both branches.
            this.SetAsDone();
        }
    }
}
