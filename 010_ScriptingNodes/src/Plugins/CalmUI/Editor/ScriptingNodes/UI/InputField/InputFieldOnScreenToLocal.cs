/*
 * Graph node with field, screen and result ports that ignores what it is given and writes a zero
 * vector to result. It also always shows a deprecation warning in the editor.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/InputField Screen To Local", "Calls the Screen To Local in Input Field.")]
    internal sealed class InputFieldCallScreenToLocal : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("screen", "The screen parameter.")]
        private InputPort<Vector2> screen = new InputPort<Vector2>();

        [ScriptPort("result", "The return value.")]
        private OutputPort<Vector2> result = new OutputPort<Vector2>();

        protected override void OnExecuted()
        {
            var variable = this.inputField.GetValue();
            var arg0 = this.screen.GetValue();
            // new Vector2() is (0, 0), so every execution outputs (0, 0) whatever the screen or
            // field inputs are.
            var returnValue = new Vector2();
            this.result.Value = returnValue;
            this.SetAsDone();
        }

        protected override bool EvaluateWarnings(out string errorParam, out string errorText)
        {
            // A warning from the base check takes priority, and its parameter and text are passed
            // through unchanged.
            if (base.EvaluateWarnings(out errorParam, out errorText) == true)
            {
                return true;
            }

            // Otherwise the deprecation text is reported with no parameter, so this method returns
            // true on every call.
            errorParam = null;
            errorText = "This node has been deprecated.";
            return true;
        }
    }
}
