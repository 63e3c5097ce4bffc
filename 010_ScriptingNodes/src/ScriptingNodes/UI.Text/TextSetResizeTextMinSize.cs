/*
 * Assigns the integer resizeTextMinSize input to a Text when one is supplied, and reaches
 * SetAsDone on both paths.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Action to set the resize text min size on a Text.
    /// </summary>
    [ScriptNode("Actions/UI/Text/Set/Set Text ResizeTextMinSize", "Sets the resize text min size on a Text.")]
    sealed class TextSetResizeTextMinSize : ScriptAction
    {
        [ScriptPort("text", "The Text.")]
        readonly InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        [ScriptPort("resizeTextMinSize", "The resize text min size value to set for the Text.")]
        readonly InputPort<global::System.Int32> resizeTextMinSize = new InputPort<global::System.Int32>();

        protected override void OnExecuted()
        {
            global::UnityEngine.UI.Text _cs_text = text.GetValue();
            if (_cs_text != null)
            {
                // This is the lower bound best fit may shrink text to; with min 12 and max 30,
                // text that would need size 8 to fit is drawn at 12 instead.
                _cs_text.resizeTextMinSize = resizeTextMinSize.GetValue();
            }
            SetAsDone();
        }
    }
}
