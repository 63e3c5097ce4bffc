/*
 * Reads an InputField's character limit into an integer output on execution, and writes 0 when the
 * field input is null or destroyed.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// This action gets the character limit from an Input Field.
    /// </summary>
    [ScriptNode("Actions/UI/InputField/Get/Get InputField CharacterLimit", "Gets the character limit from an Input Field.")]
    internal sealed class InputFieldGetCharacterLimit : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<UnityEngine.UI.InputField> inputField = new InputPort<UnityEngine.UI.InputField>();

        [ScriptPort("characterLimit", "The resulting character limit from the Input Field.")]
        private OutputPort<int> result = new OutputPort<int>();

        /// <summary>
        /// Called when the action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            UnityEngine.UI.InputField obj = this.inputField.GetValue();
            if (obj != null)
            {
                this.result.Value = obj.characterLimit;
            }
            else
            {
                // In Unity's InputField a limit of 0 means no limit, so a missing field reads the
                // same as an unlimited one.
                this.result.Value = 0;
            }

            // Reached whether or not a field was found.
            SetAsDone();
        }
    }
}
