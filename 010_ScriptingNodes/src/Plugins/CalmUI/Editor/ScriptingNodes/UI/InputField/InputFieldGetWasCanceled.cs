/*
 * Graph action node that reports the wasCanceled flag of a Unity UI InputField on its output port
 * of the same name.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Get/Get InputField WasCanceled", "Gets the was canceled from an Input Field.")]
    internal sealed class InputFieldGetWasCanceled : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("wasCanceled", "The resulting was canceled from the Input Field.")]
        private OutputPort<bool> result = new OutputPort<bool>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check, so the flag is not read.
            if (variable != null)
            {
                this.result.Value = variable.wasCanceled;
            }
            else
            {
                // False is the fallback, so a missing field looks the same as a field whose edit
                // was not canceled.
                this.result.Value = false;
            }

            // Completion is signalled on both branches.
            this.SetAsDone();
        }
    }
}
