/*
 * Runs Unity's CalculateLayoutInputVertical on the Text taken from the input port, skipping the
 * call when no Text is supplied, and calls SetAsDone on both paths.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Action to call the Calculate Layout Input Vertical in a Text.
    /// </summary>
    [ScriptNode("Actions/UI/Text/Text Calculate Layout Input Vertical", "Calls the Calculate Layout Input Vertical in Text.")]
    sealed class TextCallCalculateLayoutInputVertical : ScriptAction
    {
        [ScriptPort("text", "The Text.")]
        readonly InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();

        protected override void OnExecuted()
        {
            global::UnityEngine.UI.Text _cs_text = text.GetValue();
            // Unity's overloaded comparison also treats a destroyed Text as null, so that case
            // skips the call instead of throwing.
            if (_cs_text != null)
            {
                _cs_text.CalculateLayoutInputVertical();
            }
            SetAsDone();
        }
    }
}
