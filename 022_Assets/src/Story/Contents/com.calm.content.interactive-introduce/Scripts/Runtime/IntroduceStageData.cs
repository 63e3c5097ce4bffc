/*
 * Holds one stage's type, word and sentence, and turns them into the tag arrays the preloader and
 * stage use to find backgrounds, card images, and word and sentence sounds. Each getter normalises
 * the text first: it strips spaces and, for backgrounds and sentence sounds, the punctuation in
 * RemoveCharacters, while number stages spell digits as words. The background and image getters
 * need the type to be number, color, shape or keyword; any other type makes them return null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ResourceManager;
using ResourceManager.Components;

namespace Introduce
{
    public class IntroduceStageData
    {
        public string parameterType = string.Empty;
        public string parameterWord = string.Empty;
        public string parameterSentence = string.Empty;

        static Dictionary<string, int> numberTagCache;              // 단어 별 이미지 갯수를 저장하는 Dictionary

        /// <summary>
        /// These characters are stripped from sentences before they become tags; the list includes
        /// the space.
        /// </summary>
        static string[] RemoveCharacters =                          // 토큰지울 부분
        {
            ",", ".", "'", @"\", "!", "@", "~", "-", "?", " ", "\"", "_",
        };

        public IntroduceStageData(string type, string word, string sentence)
        {
            parameterType = type;
            parameterWord = word;
            parameterSentence = sentence;
        }

        /* 배경 이미지의 태그 */
        public string[] GetBackgroundTags()
        {
            // Only keyword stages use the sentence as a tag; for example, "It's a dog!" becomes
            // Itsadog, with case kept. The other types share the random background tags.
            string key = parameterSentence;

            int removeCharacterCount = RemoveCharacters != null ? RemoveCharacters.Length : 0;
            for (int i = 0; i < removeCharacterCount; i++)
            {
                key = key.Replace(RemoveCharacters[i], string.Empty);
            }

            string[] backgroundTags = null;
            switch (parameterType)
            {
                case "number":
                    backgroundTags = new string[] { "random", "background" };
                    break;
                case "color":
                    backgroundTags = new string[] { "random", "background" };
                    break;
                case "shape":
                    backgroundTags = new string[] { "random", "background" };
                    break;
                case "keyword":
                    backgroundTags = new string[] { key, "background" };
                    break;
            }

            return backgroundTags;
        }

        /* 단어판 이미지 태그 */
        public string[] GetImageTags()
        {
            // Spaces are removed first; for example, the number word "1 0" becomes 10 and then
            // ten.
            string value = parameterWord.Replace(" ", string.Empty);
            string[] imageTags = null;

            switch (parameterType)
            {
                case "number":
                    value = FixNumberWord(value);
                    imageTags = new string[] { value, parameterType, "introduce" };
                    break;
                case "color":
                    imageTags = new string[] { value, parameterType, "introduce" };
                    break;
                case "shape":
                    imageTags = new string[] { value, parameterType, "introduce" };
                    break;
                case "keyword":
                    // Keyword words must be non-empty, because the first character is read
                    // directly. A capitalised word such as Apple adds the firstupper tag.
                    if (char.IsUpper(value[0]))
                    {
                        imageTags = new string[] { value, parameterType, "introduce", "firstupper" };
                    }
                    else
                    {
                        imageTags = new string[] { value, parameterType, "introduce" };
                    }
                    break;
            }

            return imageTags;
        }

        /* 단어 음성의 태그 */
        public string[] GetWordSoundTags()
        {
            string value = parameterWord.Replace(" ", string.Empty);

            // Every type gets word tags, but only number stages convert digits; for example, 3
            // gives three, introduce, word.
            if (string.Equals(parameterType, "number"))
            {
                value = FixNumberWord(value);
            }

            string[] wordSoundTags = { value, "introduce", "word" };

            return wordSoundTags;
        }

        /* 문장 음성의 태그 */
        public string[] GetSentenceSoundTags()
        {
            string value = parameterSentence.Replace(" ", string.Empty);
            string[] sentenceSoundTags = { value, "introduce", "sentence" };

            int removeCharacterCount = RemoveCharacters != null ? RemoveCharacters.Length : 0;

            for (int i = 0; i < removeCharacterCount; i++)
            {
                sentenceSoundTags[0] = sentenceSoundTags[0].Replace(RemoveCharacters[i], string.Empty);
            }

            return sentenceSoundTags;
        }

        /* 숫자 -> 문자 */
        string FixNumberWord(string word)
        {
            int length = word.Length;
            // Only 1 to 10 are spelled out. The length check returns anything longer than two
            // characters unchanged, and 0, 11 or 42 also fall through to the default unchanged.
            if (length < 1 || length > 2)
            {
                return word;
            }

            switch (word)
            {
                case "1":
                    return "one";
                case "2":
                    return "two";
                case "3":
                    return "three";
                case "4":
                    return "four";
                case "5":
                    return "five";
                case "6":
                    return "six";
                case "7":
                    return "seven";
                case "8":
                    return "eight";
                case "9":
                    return "nine";
                case "10":
                    return "ten";
                default:
                    return word;
            }
        }
    }
}
