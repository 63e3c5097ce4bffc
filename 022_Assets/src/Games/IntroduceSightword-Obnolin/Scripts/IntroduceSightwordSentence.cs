/*
 * Builds and runs one sentence of a sight-word lesson. Initialize splits the sentence into word
 * pieces and space-ended pieces, clones one Text from the template per piece, lays the clones out
 * in centered rows, and greys and hides the target word. CreateWordSound loads the sentence clip
 * by tags, ShowSentence fades the answer piece in, and TouchSentence or Answer replay the clip
 * with effects. The isPlaySentence flag keeps touch playback from overlapping a running one.
 * Answer ends by calling the manager's EndSightword, and Ending shrinks every piece before asking
 * the manager to remove this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ResourceManager;
using ResourceManager.Rules;

namespace IntroduceSightword
{
	public class IntroduceSightwordSentence : MonoBehaviour
	{
		/// <summary>
		/// Template cloned once per sentence piece; clones need Text, CalmUI.UITextOutline and
		/// Animation components for the calls made on them.
		/// </summary>
		[SerializeField] private GameObject sentenceObj;

		private string wordString = string.Empty;

		private string sentenceText = string.Empty;

		/// <summary>
		/// Spawned pieces in sentence order, matching the split list built in SetText, so
		/// answerIndex indexes straight into it.
		/// </summary>
		private List<GameObject> sentenceList = new List<GameObject>();

		/// <summary>
		/// Index of the first piece whose text contains the word; stays 0 if no piece does.
		/// </summary>
		private int answerIndex = 0;

		/// <summary>
		/// Material of the answer piece, captured in SetText; it is only set when some piece
		/// contains the word, and MaterialAlpha needs it.
		/// </summary>
		private Material material;

		private IntroduceSightwordGameManager gameManager;

		/// <summary>
		/// Must be assigned before Answer, TouchSentence or Ending, because their coroutines call
		/// the manager.
		/// </summary>
		public IntroduceSightwordGameManager IntroduceSightwordGameManager
		{
			set
			{
				gameManager = value;
			}
		}

		private AudioClip sentenceClip;
		/// <summary>
		/// True while a playback coroutine runs, so TouchSentence ignores touches until it
		/// finishes.
		/// </summary>
		private bool isPlaySentence = false;

		public void Initialize(string word, string sentence)
		{
			wordString = word;
			sentenceText = sentence;
			SetText();
		}

		/// <summary>
		/// Replacing the whole text drops the grey color tags added in SetText, so the word shows
		/// in its normal color.
		/// </summary>
		public void Answer()
		{
			sentenceList[answerIndex].GetComponent<Text>().text = wordString;
			sentenceList[answerIndex].GetComponent<CalmUI.UITextOutline>().effectColor = Color.white;
			StartCoroutine(PlaySentenceSound());
		}

		public void TouchSentence(int count)
		{
			if( isPlaySentence ) return;

			StartCoroutine(PlaySentence(count));
		}

		/// <summary>
		/// Strips punctuation and spaces so spacing and punctuation do not change the first tag:
		/// "Four little sheep." gives {"Fourlittlesheep","sentence","introduce"}.
		/// </summary>
		public string[] GetSentenceSoundTags()
		{
			string tempTags = sentenceText;

			for( int i = 0 ; i < RemoveCharacters.Length ; ++i )
			{
				tempTags = tempTags.Replace(RemoveCharacters[i],string.Empty);
			}
			string[] result =  {tempTags,"sentence","introduce"};
			return result;
		}

		public void Ending()
		{
			StartCoroutine(StartEnding());
		}

		public void MaterialAlpha(float alpha)
		{
			material.color = new Color(1f,1f,1f, alpha);
		}

		/// <summary>
		/// Splits the sentence into pieces, each either the word itself or a chunk ending at a
		/// space. For the word "Four" and the sentence "Four little sheep.", the pieces are "Four",
		/// " little " and "sheep.".
		/// </summary>
		private void SetText()
		{
			string tempTextString = sentenceText;
			List<string> tempText = new List<string>();
			if( wordString.Equals(tempTextString) )
			{
				tempText.Add(tempTextString);
			}
			else
			{
				while(true)
				{
					int tempIndex = tempTextString.IndexOf(wordString);
					int tempSpace = tempTextString.IndexOf(" ");

					// The word is at the front, so it is emitted alone as its own piece.
					if( tempTextString.IndexOf(wordString) == 0 )
					{
						tempText.Add(tempTextString.Substring(0,wordString.Length));
						tempTextString = tempTextString.Substring(wordString.Length);

						if( tempTextString.Equals(string.Empty) )
							break;
					}
					else if( tempSpace != -1 && tempIndex != -1 && tempIndex < tempSpace )
					{
						// The word begins inside the current chunk before its first space. With
						// the word "Four" and the text "(Four) sheep", this emits "(" and "Four"
						// and leaves ") sheep".
						tempText.Add(tempTextString.Substring(0,tempIndex));
						tempTextString = tempTextString.Substring(tempIndex);

						tempText.Add(tempTextString.Substring(0,wordString.Length));
						tempTextString = tempTextString.Substring(wordString.Length);

						if( tempTextString.Equals(string.Empty) )
							break;
					}
					else
					{
						// Searching from index 1 skips the leading space left after a word, so "
						// little sheep." emits " little ".
						int tempNextSpace = tempTextString.IndexOf(" ",1);

						if( tempNextSpace == -1 )
						{
							// No further space remains, so the rest becomes the last piece.
							tempText.Add(tempTextString);
							break;
						}

						tempText.Add(tempTextString.Substring(0,tempNextSpace+1));
						tempTextString = tempTextString.Substring(tempNextSpace+1);
					}

				}
			}
			

			for( int i = 0; i < tempText.Count; ++ i)
			{
				sentenceList.Add(Instantiate(sentenceObj,transform));

				sentenceList[sentenceList.Count-1].GetComponent<Text>().text = tempText[i];
			}

			// Rows hold at most 960 units of preferred width. Widths accumulate until the next
			// piece would overflow; then the row so far is placed and the overflowing piece starts
			// a new empty row.
			float tempWidth = 0f;
			int tempStartIndex = 0;
			int tempEndIndex = 0;
			

			float tempYSize = 0f;
			
			for( int i = 0 ; i < tempText.Count ; ++ i )
			{
				if( 960f < tempWidth + (sentenceList[i].GetComponent<Text>().preferredWidth) )
				{
					tempEndIndex = i;
					
					// Each position is the piece's center in a row centered on x = 0. For widths
					// 100 and 200 (total 300), the first piece sits at -(300-100)/2 = -100 and the
					// next at -100 + (100+200)/2 = 50.
					float tempStartPos =  - (tempWidth- sentenceList[tempStartIndex].GetComponent<Text>().preferredWidth)/2;

					if( tempStartIndex != 0 )
					{
						// Each new row moves all earlier rows up 70 while tempYSize grows by half
						// that. The final shift down by tempYSize then centers the block, so two
						// rows end at +35 and -35.
						for( int j = 0 ; j < tempStartIndex; ++j )
						{
							
							sentenceList[j].transform.localPosition += new Vector3(0,70f,0);
						}
						tempYSize += 35f;
					}


					
					for( int j = tempStartIndex ; j < tempEndIndex ; ++ j )
					{
						
						if( j != tempStartIndex )
						{
							tempStartPos += (sentenceList[j-1].GetComponent<Text>().preferredWidth + sentenceList[j].GetComponent<Text>().preferredWidth)/2;
						}

						
						sentenceList[j].transform.localPosition = new Vector3(tempStartPos,sentenceList[j].transform.localPosition.y,sentenceList[j].transform.localPosition.z);
						
						if( j == tempEndIndex-1 )
						{
							// Setting i to the last placed index lets the loop's ++i revisit the
							// overflowing piece as the first of the next row.
							i = tempEndIndex-1;
							tempStartIndex = tempEndIndex;
							tempWidth = 0;
						}
					}
				}
				else
				{
					
					tempWidth += sentenceList[i].GetComponent<Text>().preferredWidth;
				}
				
				// The last row is placed the same way once its final piece has been counted.
				if( i == tempText.Count - 1 )
				{
					tempEndIndex = tempText.Count;
					
					float tempStartPos =  - (tempWidth- sentenceList[tempStartIndex].GetComponent<Text>().preferredWidth)/2;
					
					if( tempStartIndex != 0 )
					{
						for( int j = 0 ; j < tempStartIndex; ++j )
						{
							
							sentenceList[j].transform.localPosition += new Vector3(0,70f,0);
						}
						tempYSize += 35f;
					}
					
					for( int j = tempStartIndex ; j < tempEndIndex ; ++ j )
					{
						
						if( j != tempStartIndex )
						{
							tempStartPos += (sentenceList[j-1].GetComponent<Text>().preferredWidth + sentenceList[j].GetComponent<Text>().preferredWidth)/2;
						}
						
						sentenceList[j].transform.localPosition = new Vector3(tempStartPos,sentenceList[j].transform.localPosition.y,sentenceList[j].transform.localPosition.z);
						
					}
				}
			}
			
			

			bool answerCheck = true;
			for( int i = 0 ; i < tempText.Count ; ++ i )
			{
				Text tempRectTransform = sentenceList[i].GetComponent<Text>();
				
				// Applies a 10-unit right nudge plus the vertical centering shift from the row
				// layout.
				sentenceList[i].transform.localPosition += new Vector3(10f,-tempYSize,0);

				if( answerCheck && tempRectTransform.text.Contains(wordString) )
				{

					BoxCollider2D tempBox = sentenceList[i].AddComponent<BoxCollider2D>();
					// The trigger box is twice the text's width and three times its height, giving
					// a larger touch area than the glyphs.
					tempBox.size = new Vector2(tempRectTransform.preferredWidth*2f,tempRectTransform.preferredHeight*3f);
					tempBox.isTrigger = true;
					
					answerIndex = i;
					// The closing tag goes in first, so the index found for the opening tag is not
					// shifted by it; the word stays grey until Answer rewrites the text.
					tempRectTransform.text = tempRectTransform.text.Insert(tempRectTransform.text.IndexOf(wordString)+wordString.Length, "</color>");
					tempRectTransform.text = tempRectTransform.text.Insert(tempRectTransform.text.IndexOf(wordString), "<color=#7e8283>");

					
					sentenceList[i].GetComponent<CalmUI.UITextOutline>().effectColor = Color.white;
					tempRectTransform.transform.SetAsLastSibling();
					
					// The piece starts fully transparent until ShowSentence fades it in.
					material = tempRectTransform.material;
					MaterialAlpha(0f);
					
					answerCheck = false;
				}
			}
		}

		private static string[] RemoveCharacters =
		{
			",",".","'","\\","!","@","~","-","?"," ","\"","_"
		};

		public IEnumerator CreateWordSound() 
		{
			
			string[] wordTags = GetSentenceSoundTags();
			// Takes the first AudioClip matching the sentence tags and waits up to about one
			// second of frame time for it to load. After a timeout MainAsset is still read, so
			// sentenceClip may stay null; playback then waits only 0.7 s per repeat.
			ResourceFilterRules rules = ResourceFilterRules.CreateFromTags(wordTags);
			Resource[] resources = ResourceDatabase.GetResources(typeof(AudioClip), rules, true);
			Resource soundResource = null;
			if (resources != null && resources.Length > 0) {
				soundResource = resources[0];
			}
			if (soundResource != null) {
				soundResource.LoadAsync<AudioClip>(true);
				float loadTimeout = 0f;
				while (soundResource.IsLoading) 
				{
					loadTimeout += Time.deltaTime;
					if (loadTimeout >= 1f) 
					{
						Debug.LogErrorFormat("Timed out loading word sound resource: {0}", soundResource.Path);
						break;
					}
					yield return new WaitForEndOfFrame();
				}
				
				sentenceClip = soundResource.MainAsset as AudioClip;

			}

		}

		public IEnumerator ShowSentence(int index)
		{
			// Fades the answer material from 0 to 1 over one second of frame time; at 0.5 s
			// elapsed the alpha is 0.5.
			if( sentenceList == null || sentenceList.Count == 0)
				yield break;
			
			float sentenceTimer = 0f;
			float sentenceTimerMax = 1f;
			
			while(true)
			{
				sentenceTimer += Time.deltaTime;
				
				
				if( sentenceTimer < sentenceTimerMax)
				{
					
					MaterialAlpha(sentenceTimer/sentenceTimerMax);
				}
				else
				{
					
					MaterialAlpha(1);
					break;
				}
				
				yield return new WaitForEndOfFrame();
			}
			
			yield return 0;
		}

		/// <summary>
		/// Plays the size-up animation and the clip count times, waiting the clip length plus 0.7 s
		/// after each.
		/// </summary>
		public IEnumerator PlaySentence(int count)
		{
			isPlaySentence = true;
			for( int i = 0 ; i < count ; ++ i)
			{
				GetComponent<Animation>().Play("TextSizeUp");
				if( sentenceClip != null )
					gameManager.PlayClipSound(sentenceClip);
				yield return new WaitForSeconds((sentenceClip != null ? sentenceClip.length : 0f)+0.7f);
			}
			isPlaySentence = false;
			yield return 0;
		}

		IEnumerator PlaySentenceSound()
		{
			// Plays one effect burst at the answer piece and pauses 1.2 s, then runs two
			// effect-plus-clip repeats before calling the manager's EndSightword.
			gameManager.Effect(sentenceList[answerIndex].transform.localPosition,6,gameObject,1f);
			isPlaySentence = true;
			yield return new WaitForSeconds(1.2f);
			
			
			for( int i = 0 ; i < 2 ; ++ i)
			{
				gameManager.Effect(sentenceList[answerIndex].transform.localPosition,6,gameObject,1f);
				GetComponent<Animation>().Play("TextSizeUp");
				if( sentenceClip != null )
					gameManager.PlayClipSound(sentenceClip);
				yield return new WaitForSeconds((sentenceClip != null ? sentenceClip.length : 0f)+0.7f);
			}
			
			isPlaySentence = false;
			gameManager.EndSightword();
			
			yield return 0;
		}


		IEnumerator StartEnding()
		{
			// Shrinks the pieces one by one, 0.1 s apart, then waits a second before handing this
			// object to the manager for removal.
			for( int i = 0 ; i < sentenceList.Count ; ++ i)
			{
				sentenceList[i].GetComponent<Animation>().Play("SizeDown");

				gameManager.Effect(sentenceList[i].transform.localPosition,6,gameObject,1f);

				yield return new WaitForSeconds(0.1f);
			}

			yield return new WaitForSeconds(1f);
			gameManager.RemoveSentence(this);
			yield return 0;
		}
	}
}
