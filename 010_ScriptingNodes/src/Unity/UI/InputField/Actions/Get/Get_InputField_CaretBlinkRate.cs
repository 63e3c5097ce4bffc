using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action gets the caret blink rate from an Input Field.
    /// </summary>
    [ScriptNode("Actions/UI/InputField/Get/Get InputField CaretBlinkRate", "Gets the caret blink rate from an Input Field.")]
    internal sealed class InputFieldGetCaretBlinkRate : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<UnityEngine.UI.InputField> inputField = new InputPort<UnityEngine.UI.InputField>();

        [ScriptPort("caretBlinkRate", "The resulting caret blink rate from the Input Field.")]
        private OutputPort<float> result = new OutputPort<float>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.InputField obj = this.inputField.GetValue();
            if (obj != null)
            {
                this.result.Value = obj.caretBlinkRate;
            }
            else
            {
                this.result.Value = 0f;
            }

            SetAsDone();
        }
    }
}
