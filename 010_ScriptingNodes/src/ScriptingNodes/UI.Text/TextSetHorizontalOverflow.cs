/*
 * Sets how a Text handles lines wider than its rect by assigning the horizontalOverflow input when
 * a Text is supplied, then calls SetAsDone.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Action to set the horizontal overflow on a Text.
    /// </summary>
    [ScriptNode("Actions/UI/Text/Set/Set Text HorizontalOverflow", "Sets the horizontal overflow on a Text.")]
    sealed class TextSetHorizontalOverflow : ScriptAction
    {
        [ScriptPort("text", "The Text.")]
        readonly InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        [ScriptPort("horizontalOverflow", "The horizontal overflow value to set for the Text.")]
        readonly InputPort<global::UnityEngine.HorizontalWrapMode> horizontalOverflow = new InputPort<global::UnityEngine.HorizontalWrapMode>();

        protected override void OnExecuted()
        {
            global::UnityEngine.UI.Text _cs_text = text.GetValue();
            if (_cs_text != null)
            {
                // Wrap breaks long lines onto new ones, while Overflow lets them run past the
                // rect's horizontal edges; the port is read only when the Text exists.
                _cs_text.horizontalOverflow = horizontalOverflow.GetValue();
            }
            SetAsDone();
        }
    }
}
