/*
 * Holds one language's translations as an ID-to-text dictionary, plus the language code, name,
 * right-to-left flag and Arabic-numbers flag. LoadLocalizationDefinition fills it from
 * newline-separated, pipe-delimited text whose first line is a header. The header is also stored
 * in the dictionary as code-to-name, which is what ToString and DebugLogContent look up to show
 * the language's name. GetLocalized and SetLocalized read and write single entries, and ReplaceId
 * moves an entry to a new key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Localization.Internal
{
	/// <summary>
	/// The LocalizationDatabase contains all strings for a certain language.
	/// </summary>
	internal class LocalizationDatabase
	{
		/// <summary>
		/// Delimiter for localization lines.
		/// </summary>
		static public char StringDelimiter = '\n';

		/// <summary>
		/// Delimiter for key/translated string pairs.
		/// </summary>
		static public char LocalizationDelimiter = '|';
		
		/// <summary>
		/// Dictionary containing the translated strings with correspondig localization identifiers
		/// as keys.
		/// </summary>
		private Dictionary<string, string> localizedStrings = new Dictionary<string, string>();

		private string languageID;
		private string languageName;
		private bool rightToLeft;
		private bool arabicNumbers;

		#region Properties

		/// <summary>
		/// Gets the localized values.
		/// </summary>
		/// <value>The localized strings.</value>
		public string[] LocalizedValues
		{
			get
			{
				// Returns a new array filled from the values, so resizing or reassigning it does
				// not change the dictionary; the order follows dictionary enumeration.
				string[] stringArray = new string[localizedStrings.Values.Count];
				localizedStrings.Values.CopyTo(stringArray, 0);
				
				return stringArray;
			}
		}

		public string LanguageCode
		{
			get { return languageID; }
			internal set { languageID = value; }
		}

		public string LanguageName
		{
			get { return languageName; }
			internal set { languageName = value; }
		}

		public bool RightToLeft
		{
			get { return rightToLeft; }
			internal set { rightToLeft = value; }
		}

		public bool ArabicNumbers
		{
			get { return arabicNumbers; }
			internal set { arabicNumbers = value; }
		}
#endregion
		public void ReplaceId(string oldId, string newId)
		{
			// The rename only happens when oldId exists and newId is free; otherwise nothing
			// changes, so an existing translation under newId is never overwritten.
			if (oldId == newId) return;

			if (localizedStrings.ContainsKey(oldId) && !localizedStrings.ContainsKey(newId))
			{
				localizedStrings.Add(newId, localizedStrings[oldId]);
				localizedStrings.Remove(oldId);
			}
		}

		/// <summary>
		/// Returns the translated string for a given identifier.
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="result">Localized string.</param>
		public bool GetLocalized(string id, out string result)
		{
			// A null id is answered with an empty string instead of reaching the dictionary
			// lookup; an unknown id returns false and leaves result null.
			if (id == null)
			{
				result = "";
				return false;
			}

			return localizedStrings.TryGetValue(id, out result);
		}

		/// <summary>
		/// Stores a translated string, paired to a given identifier.
		/// </summary>
		/// <param name="id">localization identifier.</param>
		/// <param name="localized">Translated text.</param>
		public void SetLocalized(string id, string localized)
		{
			if(localizedStrings.ContainsKey(id))
			{
				localizedStrings[id] = localized;
			}
			else
			{
				localizedStrings.Add(id, localized);
			}
		}

		public void LoadLocalizationDefinition(string definition)
		{
			// Example: the line "en|English|false" followed by the line "hello|Hello" gives code
			// en, name English, rightToLeft false, and the entries en to English and hello to
			// Hello.
			string[] lines = definition.Split(StringDelimiter);
			
			for(int removeEmptyLines = 0; removeEmptyLines < lines.Length; removeEmptyLines ++)
			{
				string line = lines[removeEmptyLines];
				string[] splitLine = line.Split(LocalizationDelimiter);
				
				// Lines without a pipe, including empty ones, are skipped; fields after the second
				// are ignored except on the header line.
				if(splitLine.Length > 1)
				{
					// Only the first line can be a header, and only if it contains a pipe. Its
					// optional third and fourth fields go through Boolean.Parse, which throws on
					// text other than true or false.
					if (removeEmptyLines == 0)
					{
						LanguageCode = splitLine[0];
						LanguageName = splitLine[1];
						
						if (splitLine.Length > 2)
						{
							rightToLeft = Boolean.Parse(splitLine[2]);
						}
						
						if (splitLine.Length > 3)
						{
							arabicNumbers = Boolean.Parse(splitLine[3]);
						}
					}

					// The first occurrence of a key wins, and later duplicates are logged and
					// dropped. Only the value is trimmed, so a key with stray spaces stays a
					// distinct key.
					if (!localizedStrings.ContainsKey(splitLine[0]))
					{
						localizedStrings.Add(splitLine[0], splitLine[1].Trim());
					}
					else
					{
						Debug.LogWarning(string.Format("[{0}]: " +
						                               "Duplicate localization entry: '{1}' ... Ignoring.", 
						                               languageID, splitLine[0]));
					}
				}
			}
		}

		public void DebugLogContent()
		{
			string localized = "";
			string languageName = LanguageCode;
			// Uses the header's code-to-name entry so the log shows the language name, keeping the
			// code when that entry is absent.
			if (GetLocalized(languageID, out localized))
			{
				languageName = localized;
			}

			Debug.Log(string.Format("{0} contains {1} localized strings.", 
			                         languageName, localizedStrings.Values.Count));
			
			foreach(KeyValuePair<string, string> kvp in localizedStrings)
			{
				Debug.Log (string.Format("{0}::{1}", 
				                         kvp.Key, kvp.Value));
			}
		}

		public override string ToString ()
		{
			string localizedCurrentLanguageCode = "unknown language";
			// Falls back to the raw language code when the header's code-to-name entry is absent.
			if(!GetLocalized(LanguageCode, out localizedCurrentLanguageCode))
			{
				localizedCurrentLanguageCode = LanguageCode;
			}
			
			return localizedCurrentLanguageCode;
		}
	}
}
