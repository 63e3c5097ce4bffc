/*
 * Graph action node that publishes the Text component used by a Unity UI InputField on its
 * textComponent output port.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Get/Get InputField TextComponent", "Gets the text component from an Input Field.")]
    internal sealed class InputFieldGetTextComponent : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("textComponent", "The resulting text component from the Input Field.")]
        private OutputPort<Text> result = new OutputPort<Text>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check, so the component is not read.
            if (variable != null)
            {
                this.result.Value = variable.textComponent;
            }
            else
            {
                // Null is the fallback, so a null output can mean either that no field was
                // supplied or that no Text component is assigned.
                this.result.Value = null;
            }

            // Completion is signalled on both branches.
            this.SetAsDone();
        }
    }
}
