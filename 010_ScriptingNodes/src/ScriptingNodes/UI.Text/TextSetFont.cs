/*
 * Assigns the Font from the font input to a Text, skipping the assignment when no Text is
 * supplied, then calls SetAsDone.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Action to set the font on a Text.
    /// </summary>
    [ScriptNode("Actions/UI/Text/Set/Set Text Font", "Sets the font on a Text.")]
    sealed class TextSetFont : ScriptAction
    {
        [ScriptPort("text", "The Text.")]
        readonly InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        [ScriptPort("font", "The font value to set for the Text.")]
        readonly InputPort<global::UnityEngine.Font> font = new InputPort<global::UnityEngine.Font>();

        protected override void OnExecuted()
        {
            global::UnityEngine.UI.Text _cs_text = text.GetValue();
            if (_cs_text != null)
            {
                // The port value goes in as read, with no check here on the Font itself, and the
                // port is read only when a Text exists.
                _cs_text.font = font.GetValue();
            }
            SetAsDone();
        }
    }
}
