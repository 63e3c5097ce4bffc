/*
 * Writes a string into a Text's displayed text, turning a null string into an empty one, and calls
 * SetAsDone even when no Text is supplied.
 */
using CalmUI;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// Action to set the text on a Text.
    /// </summary>
    [ScriptNode("Actions/UI/Text/Set/Set Text Text", "Sets the text on a Text.")]
    sealed class TextSetText : ScriptAction
    {
        [ScriptPort("text", "The Text.")]
        readonly InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// The port is exposed to scripts as value; the field is called text_2 because text already
        /// names the component port.
        /// </summary>
        [AllowNull]
        [ScriptPort("value", "The text value to set for the Text.")]
#pragma warning disable IDE1006
        readonly InputPort<global::System.String> text_2 = new InputPort<global::System.String>();
#pragma warning restore IDE1006

        protected override void OnExecuted()
        {
            global::UnityEngine.UI.Text _cs_text = text.GetValue();
            if (_cs_text != null)
            {
                string value = text_2.GetValue();
                // A null input clears the Text to an empty string, so the assignment below never
                // receives null.
                if (value == null)
                {
                    value = string.Empty;
                }
                _cs_text.text = value;
            }
            SetAsDone();
        }
    }
}
