/*
 * Maps a Unity SystemLanguage value to an uppercase two-letter language code through a single
 * switch, and keeps no state. LanguageLoader.GetDefaultLanguage calls it with
 * Application.systemLanguage when no saved preference exists and replaces a null result with its
 * default code. SetLanguage lowercases the code before building the resource path, so the
 * uppercase form here never reaches the file lookup.
 */
using UnityEngine;

namespace Localization.Internal
{
	/// <summary>
	/// This class is used to retrieve language code for the current device system language.
	/// </summary>
	internal static class Location
	{
		/// <summary>
		/// Retrieves the 2 letter language code for the given SystemLanguage.
		/// </summary>
		/// <returns>The two-letter language code corresponding to SystemLanguage, or null if not supported.</returns>
		/// <param name="language">SystemLanguage (Unity LanguageCode).</param>
		public static string GetLanguageCode(SystemLanguage language)
		{
			// Each listed language returns one fixed code. Supporting another language means
			// adding a case here and providing a matching Localization/localization-xx resource
			// for SetLanguage to load.
			switch (language)
			{
			    case SystemLanguage.Afrikaans:
			        return "AF";
			    case SystemLanguage.Belarusian:
			        return "BE";
			    case SystemLanguage.Bulgarian:
			        return "BG";
			    case SystemLanguage.Catalan:
			        return "CA";
			    case SystemLanguage.Chinese:
			        return "ZH";
			    case SystemLanguage.Czech:
			        return "CS";
			    case SystemLanguage.Danish:
			        return "DA";
			    case SystemLanguage.Dutch:
			        return "NL";
			    case SystemLanguage.English:
			        return "EN";
			    case SystemLanguage.Estonian:
			        return "ET";
			    case SystemLanguage.Faroese:
			        return "FO";
			    case SystemLanguage.Finnish:
			        return "FI";
			    case SystemLanguage.French:
			        return "FR";
			    case SystemLanguage.German:
			        return "DE";
			    case SystemLanguage.Greek:
			        return "EL";
			    case SystemLanguage.Hebrew:
			        return "IW";
			    case SystemLanguage.Hungarian:
			        return "HU";
			    case SystemLanguage.Icelandic:
			        return "IS";
			    case SystemLanguage.Indonesian:
			        return "IN";
			    case SystemLanguage.Italian:
			        return "IT";
			    case SystemLanguage.Japanese:
			        return "JA";
			    case SystemLanguage.Korean:
			        return "KO";
			    case SystemLanguage.Latvian:
			        return "LV";
			    case SystemLanguage.Lithuanian:
			        return "LT";
			    case SystemLanguage.Norwegian:
			        return "NO";
			    case SystemLanguage.Polish:
			        return "PL";
			    case SystemLanguage.Portuguese:
			        return "PT";
			    case SystemLanguage.Romanian:
			        return "RO";
			    case SystemLanguage.Russian:
			        return "RU";
			    case SystemLanguage.Slovak:
			        return "SK";
			    case SystemLanguage.Slovenian:
			        return "SL";
			    case SystemLanguage.Spanish:
			        return "ES";
			    case SystemLanguage.Swedish:
			        return "SV";
			    case SystemLanguage.Thai:
			        return "TH";
			    case SystemLanguage.Turkish:
			        return "TR";
			    case SystemLanguage.Ukrainian:
			        return "UK";
			    // Unknown returns null explicitly, the same result as the fall-through below, so
			    // callers handle it as an unsupported language.
			    case SystemLanguage.Unknown:
			        return null;
			    case SystemLanguage.Vietnamese:
			        return "VI";
		    }

		    // Any SystemLanguage value without a case here, such as Arabic, reaches this line and
		    // yields null.
		    return null;
		}
	}
}
