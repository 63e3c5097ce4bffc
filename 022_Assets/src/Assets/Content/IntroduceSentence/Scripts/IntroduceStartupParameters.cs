/*
 * Reads startup parameters and turns them into one IntroduceStageData per word.
 * GetStartupParameterString flattens the values under one key into a list of strings.
 * CreateStageDataFromParameters reads stage types from "contenttype" and word and sentence pairs
 * from "contentanswers". It falls back to two built-in stages when no answers exist.
 */
using System.Collections.Generic;
using LibraryContent;
using UnityEngine;

namespace Introduce
{
	public static class IntroduceStartupParameters
	{
		public static void GetStartupParameterString(string type, List<string> parameterList)
		{
			var par = ContentApplication.ContentStartupParameters.GetStartupParameters (type);

			foreach (var parameter in par) 
			{
				System.Type valueType = parameter.GetValueType();
				// Only string[] and string values are collected; other value types are ignored,
				// and a null array adds nothing.
				if (valueType == typeof(string[]))
				{
					var data = parameter.GetStringArrayValue ();
					if (data != null) 
					{
						parameterList.AddRange (data);
					}
				}
				else if (valueType == typeof(string))
				{
					parameterList.Add (parameter.GetStringValue ());
				}
			}
		}

		public static IntroduceStageData[] CreateStageDataFromParameters()
		{
			var stageTypes = new List <string>();
			GetStartupParameterString ("contenttype", stageTypes);	

			var stageDataWord = new List<string>();
			var stageDataSentence = new List<string>();
	
			var par = new List <string>();
			GetStartupParameterString ("contentanswers", par);			

			// Answers alternate word, sentence: ["Four","Four little sheep.","curly"] gives words
			// Four and curly, and one sentence.
			for (int index = 0; index < par.Count; index++) 
			{
				if (index % 2 == 0) 
				{
					stageDataWord.Add (par [index]);
				} 
				else 
				{
					stageDataSentence.Add (par [index]);
				}
			}
				
			if (stageDataWord.Count == 0)
			{
				// These types are appended after any types already read, so those still apply to
				// the first stages.
				stageTypes.Add ("keyword");
				stageDataWord.Add ("curly");
				stageDataSentence.Add ("curly");

				stageTypes.Add ("number");
				stageDataWord.Add ("Four");
				stageDataSentence.Add ("Four little sheep.");
			}

			int repeatCount = stageDataWord.Count;

			IntroduceStageData[] stageData = new IntroduceStageData[repeatCount];

			for (int index = 0; index < repeatCount; index++) 
			{
				// A stage past the end of the type list reuses the last type; "keyword" is used
				// only when no types exist.
				string wordTypeAtThisStage = "keyword";
				if (index < stageTypes.Count) {
					wordTypeAtThisStage = stageTypes [index];
				} else if (stageTypes.Count > 0) {
					wordTypeAtThisStage = stageTypes [stageTypes.Count - 1];
				}
				string par1 = stageDataWord [index];
				// With an odd answer count the last word has no sentence, so the word itself is
				// used as its sentence.
				string par2 = par1;
				if (index < stageDataSentence.Count) 
				{
					par2 = stageDataSentence [index];
				}
				stageData [index] = new IntroduceStageData(wordTypeAtThisStage, par1, par2);
			}

			return stageData;
		}
	}
}
