/*
 * Reads the vertical overflow mode of a Text into the output port, writing the enum's default when
 * no Text is supplied, then calls SetAsDone.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Action to get the vertical overflow from a Text.
    /// </summary>
    [ScriptNode("Actions/UI/Text/Get/Get Text VerticalOverflow", "Gets the vertical overflow from a Text.")]
    sealed class TextGetVerticalOverflow : ScriptAction
    {
        [ScriptPort("text", "The Text.")]
        readonly InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// Exposed to scripts as verticalOverflow although the field is named result.
        /// </summary>
        [ScriptPort("verticalOverflow", "The resulting vertical overflow from the Text.")]
        readonly OutputPort<global::UnityEngine.VerticalWrapMode> result = new OutputPort<global::UnityEngine.VerticalWrapMode>();

        protected override void OnExecuted()
        {
            global::UnityEngine.UI.Text _cs_text = text.GetValue();
            if (_cs_text != null)
            {
                result.Value = _cs_text.verticalOverflow;
            }
            else
            {
                // The default is the enum's zero member, so a missing Text cannot be told apart
                // from one whose mode has that value.
                result.Value = default(global::UnityEngine.VerticalWrapMode);
            }
            SetAsDone();
        }
    }
}
