/*
 * Turns the "contentanswers" startup parameters into stage data. All values are flattened into one
 * string list, which is then read as alternating word and sentence entries, with built-in stages
 * as a fallback when the list is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LibraryContent;

namespace IntroduceSightword
{
	public static class IntroduceSightwordStartupParameters
	{
		/// <summary>
		/// Appends each string value, and each element of non-null string-array values, in
		/// parameter order; values of other types are skipped.
		/// </summary>
		public static void GetStartupParameterString(string type,List<string> parameterList)
		{
			CommonStartupParameter[] tempContentAnswers = ContentApplication.ContentStartupParameters.GetStartupParameters(type);
			
			for( int i = 0; i < tempContentAnswers.Length; i++)
			{
				Type tempType = tempContentAnswers[i].GetValueType();
				
				if (tempType == typeof(string[]))
				{				
					string[] tempContentAnswer = tempContentAnswers[i].GetStringArrayValue();
					
					if (tempContentAnswer != null) 
					{
						parameterList.AddRange(tempContentAnswer);
					}
				}
				else if (tempType == typeof(string)) 
				{
					parameterList.Add(tempContentAnswers[i].GetStringValue());
					
				}
			}
		}
		
		public static IntroduceSightwordStageData[] CreateStageDataFromParameters()
		{
			List<string> tempAnswers = new List<string>();
			List<string> tempSentences = new List<string>();
			
			List<string> tempPrams = new List<string>();

			GetStartupParameterString("contentanswers",tempPrams);
			
			// Even positions are words and odd positions are their sentences: ["Four","Four little
			// sheep.","curly"] gives the words Four and curly and a single sentence.
			for( int i = 0 ; i < tempPrams.Count ; ++ i )
			{
				if( i % 2 == 0 )
				{
					tempAnswers.Add(tempPrams[i]);
				}
				else
				{
					tempSentences.Add(tempPrams[i]);
				}
			}
			
			// With no parameter values, two built-in stages are used instead.
			if( tempAnswers.Count == 0 )
			{
				tempAnswers.Add("curly");
				tempSentences.Add("curly");

				tempAnswers.Add("Four");
				tempSentences.Add("Four little sheep.");
			}
			
			int count = tempAnswers.Count;
			IntroduceSightwordStageData[] returnees = new IntroduceSightwordStageData[count];
			for (int i = 0; i < count; i++) 
			{
				string tempAnswer = tempAnswers[i]; 
				string tempSentence = tempAnswer;

				// A word without a paired sentence uses itself as the sentence, so curly in the
				// example above gets "curly".
				if( i < tempSentences.Count )
					tempSentence = tempSentences[i];

				returnees[i] = new IntroduceSightwordStageData(tempAnswer,tempSentence); 
			}
			return returnees;
		}
	}
}
