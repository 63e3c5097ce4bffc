using System;
using System.Collections.Generic;
using Localization.Internal;
using UnityEngine;

namespace Localization
{
    /// <summary>
    /// Defines the method signature for a callback after localization is loaded.
    /// </summary>
    public delegate void LocalizationCallback();

    /// <summary>
    /// This class represents localization.
    /// </summary>
    public class Localization
    {
        private static bool localizationInitialized = false;

        private static LocalizationCallback languageLoadedInvoker;

        private static string MissingLocalizationFormat = "{{{0}}}";

        private static LocalizationDatabase localizationDatabase = null;

        /// <summary>
        /// Event occurs when localization database is changed.
        /// </summary>
        public static event LocalizationCallback LanguageLoaded
        {
            add
            {
                languageLoadedInvoker += value;
            }

            remove
            {
                languageLoadedInvoker -= value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether a localization database has been built yet.
        /// </summary>
        /// <value><c>true</c> if localization initialized; otherwise, <c>false</c>.</value>
        public static bool LocalizationInitialized
        {
            internal set
            {
                localizationInitialized = value;
            }
            get
            {
                return localizationInitialized;
            }
        }

        /// <summary>
        /// Gets the current language code.
        /// </summary>
        /// <value>The current language code.</value>
        public static string CurrentLanguageCode
        {
            get
            {
                return localizationDatabase != null ? localizationDatabase.LanguageCode : null;
            }
        }

        /// <summary>
        /// Gets the name of the current language.
        /// </summary>
        /// <value>The name of the current language.</value>
        public static string CurrentLanguageName
        {
            get
            {
                return localizationDatabase != null ? localizationDatabase.LanguageName : null;
            }
        }

        /// <summary>
        /// Gets the last localization change time.
        /// </summary>
        /// <value>The last localization change.</value>
        public static DateTime LastLocalizationChange
        {
            internal set;
            get;
        }

        static Localization()
        {
            // Initialize for current language
            string defaultLanguageCode = LanguageLoader.GetDefaultLanguage();
            if (!LanguageLoader.SetLanguage(defaultLanguageCode))
                LanguageLoader.SetLanguage(LanguageLoader.DefaultLanguageCode);
        }

        internal static void SetDB(LocalizationDatabase database)
        {
            localizationDatabase = database;

            if (localizationDatabase != null)
            {
                LocalizationInitialized = true;
            }

            LastLocalizationChange = System.DateTime.Now;

            LocalizationCallback invoker = languageLoadedInvoker;
            if (invoker != null)
            {
                try
                {
                    invoker();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// Returns a string from the localization database using the specified string ID.
        /// @NOTE: Do not use newlines unless isMultiLine is TRUE.
        /// @NOTE: Do not use tabs in tagged languages such as English!
        /// </summary>
        /// <returns>The localized string or an error message if not found.</returns>
        /// <param name="stringID">The string identifier associated with the desired localized string.</param>
        public static string LT(string stringID)
        {
            return LT(stringID, false);
        }

        /// <summary>
        /// Returns a string from the localization database using the specified string ID.
        /// </summary>
        /// <returns>The localized string or an error message if not found.</returns>
        /// <param name="stringID">The string identifier associated with the desired localized string.</param>
        /// <param name="isMultiLine">If set to <c>true</c> multi line.</param>
        public static string LT(string stringID, bool isMultiLine)
        {
            if (localizationDatabase != null)
            {
                string result = "";
                if (localizationDatabase.GetLocalized(stringID, out result))
                {
                    if (result.Length > 0)
                    {
                        if (isMultiLine) return result.Replace("\\n", "\n").Replace("\\t", "\t");
                        return result;
                    }
                }
            }
         
            return string.Format(MissingLocalizationFormat, stringID);
        }

        /// <summary>
        /// Returns a string from the localization database using the specified string ID.
        /// </summary>
        /// <returns>The localized string or an error message if not found.</returns>
        /// <param name="stringID">The string identifier associated with the desired localized string.</param>
        /// <param name="isMultiLine">If set to <c>true</c> multi line.</param>
        /// <param name="args">Additional arguments.</param>
        public static string LT(string stringID, bool isMultiLine, params object[] args)
        {
            if (localizationDatabase != null)
            {
                string result = "";
                if (localizationDatabase.GetLocalized(stringID, out result))
                {
                    if (result.Length > 0)
                    {
                        if (isMultiLine) return string.Format(result.Replace("\\n", "\n").Replace("\\t", "\t"), args);
                        return string.Format(result, args);
                    }
                }
            }

            return string.Format(MissingLocalizationFormat, stringID);
        }

        /// <summary>
        /// Returns true when the current language's layout is right to left.
        /// </summary>
        /// <returns><c>true</c>, if RTL was ised, <c>false</c> otherwise.</returns>
        public static bool IsRTL()
        {
            return localizationDatabase != null && localizationDatabase.RightToLeft;
        }

        /// <summary>
        /// Returns true when the current language uses Arabic numbers.
        /// </summary>
        /// <returns><c>true</c>, if Arabic numbers are used, <c>false</c> otherwise.</returns>
        public static bool IsArabicNumbers()
        {
            return localizationDatabase != null && localizationDatabase.ArabicNumbers;
        }

        /// <summary>
        /// Converts input text to RTL layout.
        /// </summary>
        /// <returns>The string in RTL layout.</returns>
        /// <param name="input">The string in LTR layout</param>
        public static string ConvertToRTL(string input)
        {
            string result = input;

            List<NodeData> nodes = Internal.TextTransformer2.ParseText(input);
            nodes = Internal.TextTransformer2.FlipNodes(nodes);
            result = Internal.TextTransformer2.ReconstructText(nodes);

            return result;
        }

        /// <summary>
        /// Converts Arabic text to be properly joined/rendered.
        /// </summary>
        /// <returns>The Arabic string with properly joined letters.</returns>
        /// <param name="input">The Arabic string with spare letters.</param>
        public static string ConvertArabic(string input)
        {
            string result = ArabicTextSupport.ContextualizeCharacters(input);
            result = ArabicTextSupport.ConvertNumbers(result, false, IsArabicNumbers());
            return result;
        }
    }
}
