/*
 * Graph action node that writes the characterValidation input to the validation mode of a Unity UI
 * InputField.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Set/Set InputField CharacterValidation", "Sets the character validation on an Input Field.")]
    internal sealed class InputFieldSetCharacterValidation : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("characterValidation", "The character validation value to set for the Input Field.")]
        private InputPort<InputField.CharacterValidation> characterValidation = new InputPort<InputField.CharacterValidation>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check, so the validation port is not read and
            // nothing changes.
            if (variable != null)
            {
                // The enum value goes straight to the property setter, and any further effect on
                // the field's text is left to that setter.
                variable.characterValidation = this.characterValidation.GetValue();
            }

            this.SetAsDone();
        }
    }
}
