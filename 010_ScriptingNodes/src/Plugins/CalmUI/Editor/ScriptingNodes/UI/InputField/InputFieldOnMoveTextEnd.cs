/*
 * Graph action node that calls MoveTextEnd on a Unity UI InputField, forwarding the shift port as
 * its argument.
 */
namespace CalmScript
{
    using UnityEngine;
    using UnityEngine.UI;

    [ScriptNode("Actions/UI/InputField/InputField Move Text End", "Calls the Move Text End in Input Field.")]
    internal sealed class InputFieldCallMoveTextEnd : ScriptAction
    {
        [ScriptPort("inputField", "The Input Field.")]
        private InputPort<InputField> inputField = new InputPort<InputField>();

        [ScriptPort("shift", "The shift parameter.")]
        private InputPort<bool> shift = new InputPort<bool>();

        protected override void OnExecuted()
        {
            InputField variable = this.inputField.GetValue();
            // The shift port is read before the null check, so it is evaluated even when no field
            // is supplied.
            var arg0 = this.shift.GetValue();
            // A null or destroyed field skips the call, but the node still completes.
            if (variable != null)
            {
                variable.MoveTextEnd(arg0);
            }

            this.SetAsDone();
        }
    }
}
