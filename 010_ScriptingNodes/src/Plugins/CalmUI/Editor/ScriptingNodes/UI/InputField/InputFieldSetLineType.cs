/*
 * Graph action node that writes the lineType input to a Unity UI InputField.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/Set/Set InputField LineType", "Sets the line type on an Input Field.")]
    internal sealed class InputFieldSetLineType : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("lineType", "The line type value to set for the Input Field.")]
        private InputPort<InputField.LineType> lineType = new InputPort<InputField.LineType>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // A null or destroyed field fails this check, so the lineType port is not read and no
            // change is made.
            if (variable != null)
            {
                variable.lineType = this.lineType.GetValue();
            }

            // Completion is signalled whether or not the value was written.
            this.SetAsDone();
        }
    }
}
