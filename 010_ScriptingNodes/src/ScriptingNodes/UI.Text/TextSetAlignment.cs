/*
 * Assigns the alignment input to a Text's alignment when a Text is supplied; with no Text nothing
 * changes, and SetAsDone is called either way.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Action to set the alignment on a Text.
    /// </summary>
    [ScriptNode("Actions/UI/Text/Set/Set Text Alignment", "Sets the alignment on a Text.")]
    sealed class TextSetAlignment : ScriptAction
    {
        [ScriptPort("text", "The Text.")]
        readonly InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        [ScriptPort("alignment", "The alignment value to set for the Text.")]
        readonly InputPort<global::UnityEngine.TextAnchor> alignment = new InputPort<global::UnityEngine.TextAnchor>();

        protected override void OnExecuted()
        {
            global::UnityEngine.UI.Text _cs_text = text.GetValue();
            if (_cs_text != null)
            {
                // The alignment port is read only here, so it is not read at all when the Text is
                // missing.
                _cs_text.alignment = alignment.GetValue();
            }
            SetAsDone();
        }
    }
}
