/*
 * Graph action node that reads the character validation mode of a Unity UI InputField and
 * publishes it on the characterValidation output port.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Get/Get InputField CharacterValidation", "Gets the character validation from an Input Field.")]
    internal sealed class InputFieldGetCharacterValidation : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("characterValidation", "The resulting character validation from the Input Field.")]
        private OutputPort<InputField.CharacterValidation> result = new OutputPort<InputField.CharacterValidation>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // UnityEngine.Object overloads the equality check, so a destroyed InputField counts as
            // null here, just like a null one, and takes the fallback branch.
            if (variable != null)
            {
                this.result.Value = variable.characterValidation;
            }
            else
            {
                // None is the fallback, so downstream nodes cannot tell a missing field from one
                // really set to None.
                this.result.Value = InputField.CharacterValidation.None;
            }

            // Completion is signalled after either branch, so a missing input never leaves the
            // node waiting.
            this.SetAsDone();
        }
    }
}
