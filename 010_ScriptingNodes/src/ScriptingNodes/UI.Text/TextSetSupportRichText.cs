/*
 * Switches rich-text markup parsing on a Text on or off from the boolean input when a Text is
 * supplied, then calls SetAsDone.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Action to set the support rich text on a Text.
    /// </summary>
    [ScriptNode("Actions/UI/Text/Set/Set Text SupportRichText", "Sets the support rich text on a Text.")]
    sealed class TextSetSupportRichText : ScriptAction
    {
        [ScriptPort("text", "The Text.")]
        readonly InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        [ScriptPort("supportRichText", "The support rich text value to set for the Text.")]
        readonly InputPort<global::System.Boolean> supportRichText = new InputPort<global::System.Boolean>();

        protected override void OnExecuted()
        {
            global::UnityEngine.UI.Text _cs_text = text.GetValue();
            if (_cs_text != null)
            {
                // With true, a string such as "<b>Hi</b>" renders Hi in bold; with false, the tags
                // are shown as literal characters.
                _cs_text.supportRichText = supportRichText.GetValue();
            }
            SetAsDone();
        }
    }
}
