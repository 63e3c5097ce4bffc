/*
 * Holds one stage's target word and sentence and builds the tag arrays used to find its
 * background, letter, word and sentence sounds. Word and sentence tags drop spaces, and sentence
 * tags also drop punctuation.
 */
using System;

namespace IntroduceSightword
{
	public class IntroduceSightwordStageData
	{
		public string parameterWord = string.Empty;
		public string parameterSentence = string.Empty;
		
		
		public IntroduceSightwordStageData(string word, string sentence)
		{
			parameterWord = word;
			parameterSentence = sentence;
		}
		
		public string ParameterWord
		{
			get
			{
				return parameterWord;
			}
		}

		public string ParameterSentence
		{
			get
			{
				return parameterSentence;
			}
		}
		
		public string[] GetBackgroundTags()
		{
			string[] result =  {"random","background"};
			
			return result;
		}

		/// <summary>
		/// Returns tags for the single letter at index in the space-stripped word: "curly" with
		/// index 2 gives "r". An index past the end returns null.
		/// </summary>
		public string[] GetLetterSoundTags(int index)
		{
			
			string tempParameterWord = parameterWord.Replace(" ", string.Empty);

			if( index > tempParameterWord.Length-1 )
				return null;

			string[] tempTags = {tempParameterWord.Substring(index,1), "introduce","word"};


			return tempTags;
		}
		
		public string[] GetWordSoundTags()
		{
			string tempTags = parameterWord.Replace(" ", string.Empty);
			string[] result =  {tempTags, "introduce","word"};
			
			return result;
		}

		/// <summary>
		/// For example, "Four little sheep." gives {"Fourlittlesheep","introduce","sentence"}.
		/// </summary>
		public string[] GetSentenceSoundTags()
		{
			string tempTags = parameterSentence.Replace(" ", string.Empty);
			string[] result =  {tempTags,"introduce","sentence"};

			for( int i = 0 ; i < RemoveCharacters.Length ; ++ i)
			{
				result[0] = result[0].Replace(RemoveCharacters[i],string.Empty);
			}

			return result;
		}

		private static string[] RemoveCharacters =
		{
			",",".","'","\\","!","@","~","-","?"," ","\"","_"
		};
	}
}
