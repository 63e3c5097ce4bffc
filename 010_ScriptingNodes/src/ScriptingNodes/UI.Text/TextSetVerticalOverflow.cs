/*
 * Assigns the verticalOverflow input to a Text when one is supplied, then calls SetAsDone on
 * either path.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Action to set the vertical overflow on a Text.
    /// </summary>
    [ScriptNode("Actions/UI/Text/Set/Set Text VerticalOverflow", "Sets the vertical overflow on a Text.")]
    sealed class TextSetVerticalOverflow : ScriptAction
    {
        [ScriptPort("text", "The Text.")]
        readonly InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        [ScriptPort("verticalOverflow", "The vertical overflow value to set for the Text.")]
        readonly InputPort<global::UnityEngine.VerticalWrapMode> verticalOverflow = new InputPort<global::UnityEngine.VerticalWrapMode>();

        protected override void OnExecuted()
        {
            global::UnityEngine.UI.Text _cs_text = text.GetValue();
            if (_cs_text != null)
            {
                // Truncate cuts off lines that fall below the rect, while Overflow lets them
                // extend past its bottom edge; the port is read only when the Text exists.
                _cs_text.verticalOverflow = verticalOverflow.GetValue();
            }
            SetAsDone();
        }
    }
}
