/*
 * Assigns the float lineSpacing input to a Text when one is supplied, and calls SetAsDone whether
 * or not the assignment happened.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Action to set the line spacing on a Text.
    /// </summary>
    [ScriptNode("Actions/UI/Text/Set/Set Text LineSpacing", "Sets the line spacing on a Text.")]
    sealed class TextSetLineSpacing : ScriptAction
    {
        [ScriptPort("text", "The Text.")]
        readonly InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        [ScriptPort("lineSpacing", "The line spacing value to set for the Text.")]
        readonly InputPort<global::System.Single> lineSpacing = new InputPort<global::System.Single>();

        protected override void OnExecuted()
        {
            global::UnityEngine.UI.Text _cs_text = text.GetValue();
            if (_cs_text != null)
            {
                // The value scales the gap between lines, so 1 keeps the font's normal spacing and
                // 2 gives twice that spacing.
                _cs_text.lineSpacing = lineSpacing.GetValue();
            }
            SetAsDone();
        }
    }
}
