/*
 * Graph action node that writes the asteriskChar input to the asterisk character of a Unity UI
 * InputField.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Set/Set InputField AsteriskChar", "Sets the asterisk char on an Input Field.")]
    internal sealed class InputFieldSetAsteriskChar : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("asteriskChar", "The asterisk char value to set for the Input Field.")]
        private InputPort<char> asteriskChar = new InputPort<char>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check, so the asteriskChar port is never read
            // and nothing changes.
            if (variable != null)
            {
                variable.asteriskChar = this.asteriskChar.GetValue();
            }

            // Completion is signalled whether or not the value was written.
            this.SetAsDone();
        }
    }
}
