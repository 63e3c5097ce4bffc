using System;
using System.Collections.Generic;
using System.Text;

namespace Localization.Internal
{
    /// <summary>
    /// Provides support for runtime Arabic text generation.
    /// </summary>
    internal class ArabicTextSupport
    {
        /// <summary>
        /// Each row is {base letter, initial, medial, final}. Column 0 is both the lookup key and
        /// what the Isolated state returns, so an isolated letter comes back unchanged. Letters
        /// that never join forward use the same form in the initial and medial slots. Column 0 must
        /// be unique, because a duplicate makes Dictionary.Add throw in the static constructor.
        /// </summary>
        private static char[][] contextCharacterConfiguration = new char[][]
        {
            new char[] { '\x0623', '\xfe83', '\xfe83', '\xfe84' },   //أ, ﺃ, ﺃ, ﺄ
            new char[] { '\x0628', '\xfe91', '\xfe92', '\xfe90' },   //ب, ﺑ, ﺒ, ﺐ
            new char[] { '\x062a', '\xfe97', '\xfe98', '\xfe96' },   //ت, ﺗ, ﺘ, ﺖ
            new char[] { '\x062b', '\xfe9b', '\xfe9c', '\xfe9a' },   //ث, ﺛ, ﺜ, ﺚ
            new char[] { '\x062c', '\xfe9f', '\xfea0', '\xfe9e' },   //ج, ﺟ, ﺠ, ﺞ
            new char[] { '\x062d', '\xfea3', '\xfea4', '\xfea2' },   //ح, ﺣ, ﺤ, ﺢ
            new char[] { '\x062e', '\xfea7', '\xfea8', '\xfea6' },   //خ, ﺧ, ﺨ, ﺦ
            new char[] { '\x062f', '\xfea9', '\xfea9', '\xfeaa' },   //د, ﺩ, ﺩ, ﺪ
            new char[] { '\x0630', '\xfeab', '\xfeab', '\xfeac' },   //ذ, ﺫ, ﺫ, ﺬ
            new char[] { '\x0631', '\xfead', '\xfead', '\xfeae' },   //ر, ﺭ, ﺭ, ﺮ
            new char[] { '\x0632', '\xfeaf', '\xfeaf', '\xfeb0' },   //ز, ﺯ, ﺯ, ﺰ
            new char[] { '\x0633', '\xfeb3', '\xfeb4', '\xfeb2' },   //س, ﺳ, ﺴ, ﺲ
            new char[] { '\x0634', '\xfeb7', '\xfeb8', '\xfeb6' },   //ش, ﺷ, ﺸ, ﺶ
            new char[] { '\x0635', '\xfebb', '\xfebc', '\xfeba' },   //ص, ﺻ, ﺼ, ﺺ
            new char[] { '\x0636', '\xfebf', '\xfec0', '\xfebe' },   //ض, ﺿ, ﻀ, ﺾ
            new char[] { '\x0637', '\xfec3', '\xfec4', '\xfec2' },   //ط, ﻃ, ﻄ, ﻂ
            new char[] { '\x0638', '\xfec7', '\xfec8', '\xfec6' },   //ظ, ﻇ, ﻈ, ﻆ
            new char[] { '\x0639', '\xfecb', '\xfecc', '\xfeca' },   //ع, ﻋ, ﻌ, ﻊ
            new char[] { '\x063a', '\xfecf', '\xfed0', '\xfece' },   //غ, ﻏ, ﻐ, ﻎ
            new char[] { '\x0641', '\xfed3', '\xfed4', '\xfed2' },   //ف, ﻓ, ﻔ, ﻒ
            new char[] { '\x0642', '\xfed7', '\xfed8', '\xfed6' },   //ق, ﻗ, ﻘ, ﻖ
            new char[] { '\x0643', '\xfedb', '\xfedc', '\xfeda' },   //ك, ﻛ, ﻜ, ﻚ
            new char[] { '\x0644', '\xfedf', '\xfee0', '\xfede' },   //ل, ﻟ, ﻠ, ﻞ
            new char[] { '\x0645', '\xfee3', '\xfee4', '\xfee2' },   //م, ﻣ, ﻤ, ﻢ
            new char[] { '\x0646', '\xfee7', '\xfee8', '\xfee6' },   //ن, ﻧ, ﻨ, ﻦ
            new char[] { '\x0647', '\xfeeb', '\xfeec', '\xfeea' },   //ه, ﻫ, ﻬ, ﻪ
            new char[] { '\x0648', '\xfeed', '\xfeed', '\xfeee' },   //و, ﻭ, ﻭ, ﻮ
            new char[] { '\x064a', '\xfef3', '\xfef4', '\xfef2' },   //ي, ﻳ, ﻴ, ﻲ
            new char[] { '\x0622', '\xfe81', '\xfe81', '\xfe82' },   //آ, ﺁ, ﺁ, ﺂ
            new char[] { '\x0629', '\xfe93', '\xfe93', '\xfe94' },   // ة, ﺓ, ﺓ, ﺔ
            new char[] { '\x0649', '\xfeef', '\xfeef', '\xfef0' }    // ى, ﻯ, ﻯ, ﻰ
        };

        public class ContextCharacter
        {
            public char Isolated;
            public char Initial;
            public char Medial;
            public char Final;
        }

        /// <summary>
        /// A right-hand neighbour in this list does not count as joining, so the current letter
        /// gets no joined form on that side. Alef (U+0627) is listed here but has no row in the
        /// table. It therefore blocks joining for its neighbour while being returned unchanged
        /// itself.
        /// </summary>
        private static char[] characterWithOnlyEnd
        = new char[]
        {
            '\x0623', '\x0627', '\x062F', '\x0630', '\x0631', '\x0632', '\x0648', '\x0622'
        };

        private static Dictionary<char, ContextCharacter> characterContext = null;

        private static List<char> characterWithOnlyEndList = null;

        private static Dictionary<char, char> numberCharacterTranslations = null;

        enum CharacterState
        {
            Isolated,
            Initial,
            Medial,
            Final
        }

        /// <summary>
        /// Builds the lookup tables once. Any exception here makes every later use of the class
        /// throw TypeInitializationException.
        /// </summary>
        static ArabicTextSupport()
        {
            characterContext = new Dictionary<char, ContextCharacter>(contextCharacterConfiguration.Length);
            for (int i = 0; i < contextCharacterConfiguration.Length; ++i)
            {
                ContextCharacter ctxChar = new ContextCharacter();
                ctxChar.Isolated = contextCharacterConfiguration[i][0];
                ctxChar.Initial = contextCharacterConfiguration[i][1];
                ctxChar.Medial = contextCharacterConfiguration[i][2];
                ctxChar.Final = contextCharacterConfiguration[i][3];
                characterContext.Add(ctxChar.Isolated, ctxChar);
            }

            characterWithOnlyEndList = new List<char>(characterWithOnlyEnd.Length);
            for (int i = 0; i < characterWithOnlyEnd.Length; ++i)
            {
                characterWithOnlyEndList.Add(characterWithOnlyEnd[i]);
            }

            numberCharacterTranslations = new Dictionary<char, char>();
            numberCharacterTranslations.Add('0', '٠');
            numberCharacterTranslations.Add('1', '١');
            numberCharacterTranslations.Add('2', '٢');
            numberCharacterTranslations.Add('3', '٣');
            numberCharacterTranslations.Add('4', '٤');
            numberCharacterTranslations.Add('5', '٥');
            numberCharacterTranslations.Add('6', '٦');
            numberCharacterTranslations.Add('7', '٧');
            numberCharacterTranslations.Add('8', '٨');
            numberCharacterTranslations.Add('9', '٩');
        }

        // @NOTE: Backwards from what you might expect!
        // Looking at the text on the LEFT determines if we are the END character form
        private static bool HasLeftArabicCharacter(int characterIndex, string input)
        {
            bool result = false;
            // Index 0 has nothing to its left, and out-of-range indices give false instead of
            // throwing. Any char in U+0600–U+06FF counts, including Arabic-Indic digits and
            // punctuation, not only letters in the table.
            if (characterIndex > 0 && characterIndex < input.Length)
            {
                char leftChar = input[characterIndex - 1];
                uint unicodeValue = leftChar;
                result = (unicodeValue >= 0x0600 && unicodeValue <= 0x06ff);
            }
            return result;
        }

        // @NOTE: Backwards from what you might expect!
        // Looking at the text on the RIGHT determines if we are the BEGIN or MIDDLE character form
        private static bool HasRightArabicCharacter(int characterIndex, string input)
        {
            bool result = false;
            // The last index has nothing to its right. Unlike the left check, a neighbour from the
            // only-end list is rejected here.
            if (characterIndex >= 0 && characterIndex < (input.Length - 1))
            {
                char rightChar = input[characterIndex + 1];
                uint unicodeValue = rightChar;
                bool isOnlyEndChar = characterWithOnlyEndList.Contains(rightChar);
                result = unicodeValue >= 0x0600 && unicodeValue <= 0x06ff && isOnlyEndChar == false;
            }
            return result;
        }

        /// <summary>
        /// The mapping treats the input as already in left-to-right display order, so the left
        /// neighbour is the next letter read. For three joining letters, index 0 becomes Final,
        /// index 1 Medial and index 2 Initial.
        /// </summary>
        private static CharacterState GetCharacterState(int characterIndex, string input)
        {
            CharacterState result = CharacterState.Isolated;
            bool hasLeftChar = HasLeftArabicCharacter(characterIndex, input);
            bool hasRightChar = HasRightArabicCharacter(characterIndex, input);
            if (hasLeftChar && hasRightChar)
            {
                result = CharacterState.Medial;
            }
            else if (hasLeftChar)
            {
                result = CharacterState.Initial;
            }
            else if (hasRightChar)
            {
                result = CharacterState.Final;
            }
            return result;
        }

        private static char ContextualizeCharacter(CharacterState state, char character)
        {
            char result = character;
            // Characters without a row, such as spaces, digits and alef, pass through in every
            // state.
            if (characterContext.ContainsKey(character))
            {
                ContextCharacter ctxCharacter = characterContext[character];

                switch (state)
                {
                    case CharacterState.Isolated:
                        result = ctxCharacter.Isolated;
                        break;
                    case CharacterState.Initial:
                        result = ctxCharacter.Initial;
                        break;
                    case CharacterState.Medial:
                        result = ctxCharacter.Medial;
                        break;
                    case CharacterState.Final:
                        result = ctxCharacter.Final;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Only ASCII digits are mapped. Arabic-Indic digits also pass IsNumber, but they are
        /// returned as they are.
        /// </summary>
        private static char ConvertNumberCharacter(char character)
        {
            char result = character;
            if (numberCharacterTranslations.ContainsKey(character)) result = numberCharacterTranslations[character];
            return result;
        }

        /// <summary>
        /// Makes the characters in a string contextual (to be joined as per standard Arabic)
        /// </summary>
        /// <returns>The string suitable for display in LTR context.</returns>
        /// <param name="input">A string in explicit Arabic type (may be space separated).</param>
        public static string ContextualizeCharacters(string input)
        {
            // Throws on null input. The output always has the same length as the input, one char
            // for each char.
            StringBuilder result = new StringBuilder(input.Length);
            for (int i = 0; i < input.Length; ++i)
            {
                CharacterState state = GetCharacterState(i, input);
                char newChar = ContextualizeCharacter(state, input[i]);
                result.Append(newChar);
            }
            return result.ToString();
        }

        /// <summary>
        /// ASCII and Arabic-Indic digits together form one run, so a mixed run is flipped as a
        /// whole.
        /// </summary>
        private static bool IsNumber(char character)
        {
            uint unicodeValue = character;
            return (unicodeValue >= 0x30 && unicodeValue <= 0x39) || (unicodeValue >= 0x0660 && unicodeValue <= 0x0669);
        }

        /// <summary>
        /// Determines whether the character is an Arabic character or not.
        /// </summary>
        /// <returns><c>true</c> if is arabic character; otherwise, <c>false</c>.</returns>
        /// <param name="character">Character.</param>
        public static bool IsArabicCharacter(char character)
        {
            uint unicodeValue = character;
            return unicodeValue >= 0x0600 && unicodeValue <= 0x06ff;
        }

        /// <summary>
        /// Convert numbers (0123456789) in a string to Arabic numerals (٠١٢٣٤٥٦٧٨٩).
        /// </summary>
        /// <returns>The string with embedded Arabic numerals.</returns>
        /// <param name="input">A string containing (0123456789).</param>
        /// <param name="flip">If set to <c>true</c> flip.</param>
        /// <param name="translate">If set to <c>true</c> translate.</param>
        public static string ConvertNumbers(string input, bool flip, bool translate)
        {
            // Each run is replaced by one of the same length, so indices into result stay aligned
            // with input.
            StringBuilder result = new StringBuilder(input);

            for (int i = 0; i < input.Length; ++i)
            {
                if (IsNumber(input[i]))
                {
                    int start = i;
                    int end = i + 1;
                    while (end < input.Length && IsNumber(input[end])) ++end;

                    // Inclusive [start, end) [x, y)
                    int length = end - start;
                    char[] substitution = new char[length];

                    // if we are substituting numerals, they are inline with Arabic readability.
                    // Otherwise we need to flip them for reading direction. 
                    for (int j = 0; j < length; ++j)
                    {
                        int charIndex = start + j;
                        // With flip, "ab123" becomes "ab321". With translate alone the order is
                        // kept and each ASCII digit is mapped to its Arabic-Indic form.
                        if (flip) charIndex = start + (length - 1 - j);

                        char sourceCharacter = input[charIndex];
                        if (translate)
                        {
                            sourceCharacter = ConvertNumberCharacter(sourceCharacter);
                        }
                        substitution[j] = sourceCharacter;
                    }

                    result.Remove(start, length);
                    result.Insert(start, substitution);

                    // input[end] is a non-digit or past the end, so skipping it with the loop's
                    // ++i loses no run.
                    i = end;
                }
            }

            return result.ToString();
        }
    }
}
