// Stand-in for Unity's InputField: an editable string cut to characterLimit and shown in its text component;
// onValueChanged hears each change and onEndEdit the end of editing. The content, input, line and keyboard types and
// the character validation are kept as set.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        string content = "";
        int limit;
        ContentType kind;
        InputType input;
        CharacterValidation validation;
        LineType line;
        TouchScreenKeyboardType keyboard;
        Text label;
        int caret, anchor;

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public OnValidateInput onValidateInput { get; set; }
        public Graphic placeholder { get; set; }
        public float caretBlinkRate { get; set; } = 0.85f;
        public Color selectionColor { get; set; } = new Color(0.66f, 0.8f, 1f, 0.75f);
        public char asteriskChar { get; set; } = '*';
        public bool shouldHideMobileInput { get; set; }
        public bool isFocused { get; private set; }
        public bool wasCanceled { get; private set; }
        public bool multiLine { get { return line != LineType.SingleLine; } }

        public string text { get { return content; } set { SetText(value); } }
        public int characterLimit { get { return limit; } set { limit = Math.Max(0, value); SetText(content); } }
        public Text textComponent { get { return label; } set { label = value; UpdateLabel(); } }

        /// <summary>
        /// Only stored. Unity's setter also sets lineType, inputType, keyboardType and
        /// characterValidation to match, for instance integer validation and a number pad for
        /// IntegerNumber, and setting any of those four switches contentType to Custom.
        /// </summary>
        public ContentType contentType { get { return kind; } set { kind = value; } }
        public InputType inputType { get { return input; } set { input = value; } }
        public CharacterValidation characterValidation { get { return validation; } set { validation = value; } }
        public TouchScreenKeyboardType keyboardType { get { return keyboard; } set { keyboard = value; } }
        public LineType lineType { get { return line; } set { line = value; } }

        void SetText(string value)
        {
            string next = value ?? "";
            if (limit > 0 && next.Length > limit) next = next.Substring(0, limit);
            caret = anchor = Math.Min(caret, next.Length);
            if (next == content) return;
            content = next;
            UpdateLabel();
            onValueChanged?.Invoke(content);
        }

        void UpdateLabel()
        {
            if (label != null) label.text = content;
            if (placeholder != null) placeholder.enabled = content.Length == 0;
        }

        public void ActivateInputField()
        {
            if (!IsInteractable()) return;
            // Focus is set at once here, while Unity waits for its next update to focus the field.
            isFocused = true;
            wasCanceled = false;
            caret = anchor = content.Length;
        }

        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit?.Invoke(content);
        }

        public void MoveTextStart(bool shift)
        {
            caret = 0;
            if (!shift) anchor = 0;
        }

        public void MoveTextEnd(bool shift)
        {
            caret = content.Length;
            if (!shift) anchor = caret;
        }
    }
}
