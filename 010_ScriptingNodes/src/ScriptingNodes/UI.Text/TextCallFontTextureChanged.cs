/*
 * Calls FontTextureChanged on the Text from the input port when one is present, and reaches
 * SetAsDone whether or not it was.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Action to call the Font Texture Changed in a Text.
    /// </summary>
    [ScriptNode("Actions/UI/Text/Text Font Texture Changed", "Calls the Font Texture Changed in Text.")]
    sealed class TextCallFontTextureChanged : ScriptAction
    {
        [ScriptPort("text", "The Text.")]
        readonly InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();

        protected override void OnExecuted()
        {
            global::UnityEngine.UI.Text _cs_text = text.GetValue();
            // A missing or destroyed Text skips the call instead of throwing.
            if (_cs_text != null)
            {
                _cs_text.FontTextureChanged();
            }
            SetAsDone();
        }
    }
}
