/*
 * Writes the integer fontSize input to a Text's fontSize when a Text is supplied, and calls
 * SetAsDone on both paths.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Action to set the font size on a Text.
    /// </summary>
    [ScriptNode("Actions/UI/Text/Set/Set Text FontSize", "Sets the font size on a Text.")]
    sealed class TextSetFontSize : ScriptAction
    {
        [ScriptPort("text", "The Text.")]
        readonly InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        [ScriptPort("fontSize", "The font size value to set for the Text.")]
        readonly InputPort<global::System.Int32> fontSize = new InputPort<global::System.Int32>();

        protected override void OnExecuted()
        {
            global::UnityEngine.UI.Text _cs_text = text.GetValue();
            if (_cs_text != null)
            {
                // The integer is passed through with no range check in this node, and the port is
                // read only when the Text is present.
                _cs_text.fontSize = fontSize.GetValue();
            }
            SetAsDone();
        }
    }
}
