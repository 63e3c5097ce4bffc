/*
 * Assigns the integer resizeTextMaxSize input to a Text when one is supplied, and reaches
 * SetAsDone on both paths.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Action to set the resize text max size on a Text.
    /// </summary>
    [ScriptNode("Actions/UI/Text/Set/Set Text ResizeTextMaxSize", "Sets the resize text max size on a Text.")]
    sealed class TextSetResizeTextMaxSize : ScriptAction
    {
        [ScriptPort("text", "The Text.")]
        readonly InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        [ScriptPort("resizeTextMaxSize", "The resize text max size value to set for the Text.")]
        readonly InputPort<global::System.Int32> resizeTextMaxSize = new InputPort<global::System.Int32>();

        protected override void OnExecuted()
        {
            global::UnityEngine.UI.Text _cs_text = text.GetValue();
            if (_cs_text != null)
            {
                // The limit only matters while resizeTextForBestFit is on; for example, min 10 and
                // max 40 let best fit choose any size from 10 to 40.
                _cs_text.resizeTextMaxSize = resizeTextMaxSize.GetValue();
            }
            SetAsDone();
        }
    }
}
