using UnityEngine;
using System;
using Localization.Internal;

namespace Localization
{
    /// <summary>
    /// Language loader.
    /// </summary>
    public static class LanguageLoader
    {
        /// <summary>
        /// The default language code.
        /// </summary>
        public const string DefaultLanguageCode = "en";

        /// <summary>
        /// Only a successful SetLanguage changes this. A failed load keeps the previous code even
        /// though the database is cleared.
        /// </summary>
        private static string currentLanguageCode = DefaultLanguageCode;

        private const string LanguagePrefKey = "SetLang";

        /// <summary>
        /// Gets the current language code.
        /// </summary>
        /// <value>The current language.</value>
        public static string CurrentLanguage
        {
            get
            {
                return currentLanguageCode;
            }
        }

        /// <summary>
        /// Set the specified language code.
        /// </summary>
        /// <param name="languageCode">ISO 639-1 or ISO 639-2 language code</param>
        /// <returns>True if language set successfully, false otherwise.</returns>
        public static bool SetLanguage(string languageCode)
        {
            // A null or empty code falls back to "en" instead of failing.
            if (languageCode == null || languageCode.Length == 0) languageCode = DefaultLanguageCode;

            // Force lowercase as per standard
            languageCode = languageCode.ToLower();

            // Loads Resources/Localization/localization-<code>; for example "DE" becomes
            // localization-de. A missing file and a non-TextAsset both take the failure branch.
            TextAsset fileHandle = Resources.Load(string.Format("Localization/localization-{0}", languageCode)) as TextAsset;
            if (fileHandle != null)
            {
                LocalizationDatabase newDatabase = new LocalizationDatabase();
                newDatabase.LoadLocalizationDefinition(fileHandle.text);
                // Set before SetDB so that LanguageLoaded handlers already see the new code
                // through CurrentLanguage.
                currentLanguageCode = languageCode;
                Localization.SetDB(newDatabase);
                // The text has already been parsed into the database, so the asset can be
                // released.
                Resources.UnloadAsset(fileHandle);

                // Persisted only on success, so a code without a file never becomes the stored
                // preference.
                PlayerPrefs.SetString(LanguagePrefKey, languageCode);
                PlayerPrefs.Save();

                return true;
            }
            else
            {
                // Clears the database and still raises LanguageLoaded, after which LT returns
                // "{id}" placeholders. LocalizationInitialized keeps its earlier value.
                Localization.SetDB(null);
                Debug.LogWarning(string.Format("Unable to set localization to language code [{0}]: localization file not found!", languageCode));
                return false;
            }
        }

        /// <summary>
        /// Returns the default language based on user preference and system language.
        /// </summary>
        /// <returns>The default language.</returns>
        public static string GetDefaultLanguage()
        {
            // Check preference first
            if (PlayerPrefs.HasKey(LanguagePrefKey))
            {
                // A stored preference always overrides the system language.
                return PlayerPrefs.GetString(LanguagePrefKey).ToLower();
            }
            else
            {
                // Fall back to the system language, or the default language if it is not supported
                string result = Location.GetLanguageCode(Application.systemLanguage);
                if (result == null) result = DefaultLanguageCode;
                return result;
            }
        }
    }
}
