/*
 * Applies the FontStyle input, such as Bold or Italic, to a Text when one is supplied; a missing
 * Text leaves nothing changed and SetAsDone still runs.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Action to set the font style on a Text.
    /// </summary>
    [ScriptNode("Actions/UI/Text/Set/Set Text FontStyle", "Sets the font style on a Text.")]
    sealed class TextSetFontStyle : ScriptAction
    {
        [ScriptPort("text", "The Text.")]
        readonly InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        [ScriptPort("fontStyle", "The font style value to set for the Text.")]
        readonly InputPort<global::UnityEngine.FontStyle> fontStyle = new InputPort<global::UnityEngine.FontStyle>();

        protected override void OnExecuted()
        {
            global::UnityEngine.UI.Text _cs_text = text.GetValue();
            if (_cs_text != null)
            {
                // One enum value replaces the previous style entirely rather than adding to it, so
                // switching from Bold to Italic drops the bold.
                _cs_text.fontStyle = fontStyle.GetValue();
            }
            SetAsDone();
        }
    }
}
