// Stand-in for Unity's InputField: an editable string, filtered by its character validation (or onValidateInput) and
// cut to characterLimit, shown in its text component (masked for passwords); onValueChanged hears each change and
// onEndEdit the end of editing. The content type sets the matching validation, input, line and keyboard types.
using System;
using System.Text;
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

        public ContentType contentType { get { return kind; } set { kind = value; EnforceContentType(); } }
        public InputType inputType { get { return input; } set { input = value; kind = ContentType.Custom; UpdateLabel(); } }
        public CharacterValidation characterValidation { get { return validation; } set { validation = value; kind = ContentType.Custom; } }
        public TouchScreenKeyboardType keyboardType { get { return keyboard; } set { keyboard = value; kind = ContentType.Custom; } }

        public LineType lineType
        {
            get { return line; }
            set
            {
                line = value;
                if (kind != ContentType.Standard && kind != ContentType.Autocorrected) kind = ContentType.Custom;
            }
        }

        void EnforceContentType()
        {
            switch (kind)
            {
                case ContentType.Standard: Use(InputType.Standard, TouchScreenKeyboardType.Default, CharacterValidation.None); break;
                case ContentType.Autocorrected: Use(InputType.AutoCorrect, TouchScreenKeyboardType.Default, CharacterValidation.None); break;
                case ContentType.IntegerNumber: Use(InputType.Standard, TouchScreenKeyboardType.NumberPad, CharacterValidation.Integer); break;
                case ContentType.DecimalNumber: Use(InputType.Standard, TouchScreenKeyboardType.NumbersAndPunctuation, CharacterValidation.Decimal); break;
                case ContentType.Alphanumeric: Use(InputType.Standard, TouchScreenKeyboardType.ASCIICapable, CharacterValidation.Alphanumeric); break;
                case ContentType.Name: Use(InputType.Standard, TouchScreenKeyboardType.Default, CharacterValidation.Name); break;
                case ContentType.EmailAddress: Use(InputType.Standard, TouchScreenKeyboardType.EmailAddress, CharacterValidation.EmailAddress); break;
                case ContentType.Password: Use(InputType.Password, TouchScreenKeyboardType.Default, CharacterValidation.None); break;
                case ContentType.Pin: Use(InputType.Password, TouchScreenKeyboardType.NumberPad, CharacterValidation.Integer); break;
            }
        }

        void Use(InputType inputType, TouchScreenKeyboardType keyboardType, CharacterValidation characterValidation)
        {
            input = inputType;
            keyboard = keyboardType;
            validation = characterValidation;
            if (kind != ContentType.Standard && kind != ContentType.Autocorrected) line = LineType.SingleLine;
            SetText(content);
        }

        void SetText(string value)
        {
            var sb = new StringBuilder();
            foreach (char c in value ?? "")
            {
                if (limit > 0 && sb.Length >= limit) break;
                if (c == '\n' && line == LineType.SingleLine) continue;
                char accepted = onValidateInput != null ? onValidateInput(sb.ToString(), sb.Length, c) : Validate(sb.ToString(), sb.Length, c);
                if (accepted != '\0') sb.Append(accepted);
            }
            string next = sb.ToString();
            caret = anchor = Math.Min(caret, next.Length);
            if (next == content) return;
            content = next;
            UpdateLabel();
            onValueChanged?.Invoke(content);
        }

        char Validate(string text, int pos, char ch)
        {
            switch (validation)
            {
                case CharacterValidation.Integer:
                    return char.IsDigit(ch) || (ch == '-' && pos == 0) ? ch : '\0';
                case CharacterValidation.Decimal:
                    return char.IsDigit(ch) || (ch == '-' && pos == 0) || (ch == '.' && !text.Contains(".")) ? ch : '\0';
                case CharacterValidation.Alphanumeric:
                    return char.IsLetterOrDigit(ch) ? ch : '\0';
                case CharacterValidation.Name:
                    if (char.IsLetter(ch)) return pos == 0 || text[pos - 1] == ' ' ? char.ToUpper(ch) : ch;
                    return (ch == ' ' || ch == '\'') && pos > 0 && char.IsLetter(text[pos - 1]) ? ch : '\0';
                case CharacterValidation.EmailAddress:
                    if (char.IsLetterOrDigit(ch) || "._-+!#$%&'*/=?^`{|}~".IndexOf(ch) >= 0) return ch;
                    return ch == '@' && !text.Contains("@") ? ch : '\0';
                default:
                    return ch;
            }
        }

        void UpdateLabel()
        {
            if (label != null) label.text = input == InputType.Password ? new string(asteriskChar, content.Length) : content;
            if (placeholder != null) placeholder.enabled = content.Length == 0;
        }

        public void ActivateInputField()
        {
            if (!IsInteractable()) return;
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
