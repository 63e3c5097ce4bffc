/*
 * Turns best-fit resizing on or off for a Text by assigning the boolean input, skipping the step
 * when no Text is supplied, then calls SetAsDone.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Action to set the resize text for best fit on a Text.
    /// </summary>
    [ScriptNode("Actions/UI/Text/Set/Set Text ResizeTextForBestFit", "Sets the resize text for best fit on a Text.")]
    sealed class TextSetResizeTextForBestFit : ScriptAction
    {
        [ScriptPort("text", "The Text.")]
        readonly InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        [ScriptPort("resizeTextForBestFit", "The resize text for best fit value to set for the Text.")]
        readonly InputPort<global::System.Boolean> resizeTextForBestFit = new InputPort<global::System.Boolean>();

        protected override void OnExecuted()
        {
            global::UnityEngine.UI.Text _cs_text = text.GetValue();
            if (_cs_text != null)
            {
                // When true, Unity picks a size between resizeTextMinSize and resizeTextMaxSize,
                // which other nodes set, so the text fits its rect.
                _cs_text.resizeTextForBestFit = resizeTextForBestFit.GetValue();
            }
            SetAsDone();
        }
    }
}
