/*
 * Graph action node that reports the shouldHideMobileInput flag of a Unity UI InputField on its
 * output port of the same name.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Get/Get InputField ShouldHideMobileInput", "Gets the should hide mobile input from an Input Field.")]
    internal sealed class InputFieldGetShouldHideMobileInput : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("shouldHideMobileInput", "The resulting should hide mobile input from the Input Field.")]
        private OutputPort<bool> result = new OutputPort<bool>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check, so the flag is not read from it.
            if (variable != null)
            {
                this.result.Value = variable.shouldHideMobileInput;
            }
            else
            {
                // False is the fallback, so a missing field reads the same as a field that does
                // not hide mobile input.
                this.result.Value = false;
            }

            // Called after either branch so the node always completes.
            this.SetAsDone();
        }
    }
}
