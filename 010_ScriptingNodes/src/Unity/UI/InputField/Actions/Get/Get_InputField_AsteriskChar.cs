/*
 * Reads the character an InputField uses to mask password text into a char output, and emits '*'
 * when the field is null or destroyed.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action gets the asterisk char from an Input Field.
    /// </summary>
    [ScriptNode("Actions/UI/InputField/Get/Get InputField AsteriskChar", "Gets the asterisk char from an Input Field.")]
    internal sealed class InputFieldGetAsteriskChar : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<UnityEngine.UI.InputField> inputField = new InputPort<UnityEngine.UI.InputField>();

        [ScriptPort("asteriskChar", "The resulting asterisk char from the Input Field.")]
        private OutputPort<char> result = new OutputPort<char>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.InputField obj = this.inputField.GetValue();
            // Destroyed fields also fail.
            if (obj != null)
            {
                this.result.Value = obj.asteriskChar;
            }
            else
            {
                // '*' is the fallback, so it also appears when no field is connected and cannot
                // prove that a field uses it.
                this.result.Value = '*';
            }

            // Runs on both branches.
            SetAsDone();
        }
    }
}
