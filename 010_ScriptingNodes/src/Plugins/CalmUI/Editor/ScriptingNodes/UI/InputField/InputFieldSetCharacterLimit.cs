/*
 * Graph action node that writes the characterLimit integer input to a Unity UI InputField.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Set/Set InputField CharacterLimit", "Sets the character limit on an Input Field.")]
    internal sealed class InputFieldSetCharacterLimit : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("characterLimit", "The character limit value to set for the Input Field.")]
        private InputPort<int> characterLimit = new InputPort<int>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check, so the limit port is not read.
            if (variable != null)
            {
                // The integer is passed straight through; this node adds no bounds check for zero
                // or negative values.
                variable.characterLimit = this.characterLimit.GetValue();
            }

            this.SetAsDone();
        }
    }
}
