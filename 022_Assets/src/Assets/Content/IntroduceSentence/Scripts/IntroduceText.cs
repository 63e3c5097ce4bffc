/*
 * Builds and drives the sentence half of an introduce-word stage: the target word shown above, and
 * a sentence shown below it, with the word sitting in a gap in the sentence. SetStageData splits
 * the sentence into pieces around the word and instantiates one Text per piece. It wraps the
 * pieces into centred rows, marks the first piece containing the word as the drop target, and
 * starts loading the word and sentence clips. Later calls fade the texts, play each clip twice
 * with a size-up animation, and then advance stageManager.Step. Once the Step reaches 3,
 * IntroduceWord lets the player drag the word onto the target, and Answer fills in the blank.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CalmUI;
using Audio;

namespace Introduce
{
	public class IntroduceText : MonoBehaviour
	{
		public const string CHANNEL = "Master";
		[SerializeField]private Text word;
		[SerializeField]private GameObject sentence;
		[SerializeField]private GameObject sentenceWord;
		[SerializeField]private IntroduceStage stageManager;
		/// <summary>
		/// One instantiated Text object per sentence piece, in sentence order; answerIndex and the
		/// layout code index into this list.
		/// </summary>
		private List<GameObject> sentenceList = new List<GameObject>();
        /// <summary>
        /// Index in sentenceList of the piece that holds the word, set by SetText; Answer and
        /// GamePlayWordSoundPlay check its range before using it.
        /// </summary>
        private int answerIndex;
		private AudioMaster audioMaster;
		private AudioSource audioSource;
		private AudioClip wordClip;
		private AudioClip sentenceClip;
		/// <summary>
		/// Clip lengths in seconds; they stay 0 while no clip has loaded, so the playback waits
		/// shrink to their fixed padding.
		/// </summary>
		private float wordClipLength;
		private float sentenceClipLength;
		private IntroduceStageData stageData;
        /// <summary>
        /// True while a sentence playback coroutine runs, so TouchSentence cannot start an
        /// overlapping one.
        /// </summary>
        private bool isPlaySentence;

		/// <summary>
		/// Reads through to stageManager, so IntroduceWord sees the same step value that the stage
		/// code sets.
		/// </summary>
		public int Step { get { return stageManager.Step; } }
		public IntroduceStageData StageData { get { return stageData; } }

		private void Start ()
		{
			// The audio master must be fetched before WordSoundPlay or SentenceSoundPlay run,
			// since both call into it.
			audioMaster = AudioMaster.GetAudioMaster ();

			PositionObjects ();
		}

		public void PositionObjects()
		{
			// The word's y of 276 is the same home position that IntroduceWord returns the word to
			// when it is dropped outside the target.
			word.transform.localPosition = new Vector3 (0f, 276f, 0f);
			sentence.transform.localPosition = new Vector3 (0f, -245f, 0f);
		
			word.transform.localScale = Vector3.one;
			sentence.transform.localScale = Vector3.one;
		}

		public void SetStageData(IntroduceStageData stageData)
		{
			this.stageData = stageData;
			// SetText runs before the sound loaders, and both read the stageData that was just
			// stored.
			SetText ();
			CreateSoundObjects ();
		}

		public void CreateSoundObjects()
		{
			StartCoroutine (CreateWordSound ());
			// Both loaders run as separate coroutines at the same time, so the word clip and the
			// sentence clip may finish loading in either order.
			StartCoroutine (CreateSentenceSound ());
		}
			
		public void Answer(Vector3 vector)
		{
			// The stage manager is told first; the answer piece is then rewritten with the plain
			// word, which drops the colour tags that SetText added, and its outline turns white.
			stageManager.Answer (vector);

            if (answerIndex >= 0 && answerIndex < sentenceList.Count)
			{
				GameObject text = sentenceList [answerIndex];
				text.GetComponent<Text> ().text = word.text;
                text.GetComponent<UITextOutline>().effectColor = Color.white;
				// Removing the trigger collider means the dropped word can no longer enter this
				// target.
				Destroy (text.GetComponent<BoxCollider2D> ());
			}

			// Hides the dragged word by making its vertex colour fully transparent, so only the
			// filled-in sentence piece shows the word.
			word.color = new Color (0f, 0f, 0f, 0f);
		}

		public void SetTextAlpha()
		{
			// Sets only the material alpha to 0 for the word and every piece, ready for
			// WordAlphaAnimation and SentenceAlphaAnimation to fade them in.
			word.material.color = new Color (1f, 1f, 1f, 0f);

			for (int index = 0; index < sentenceList.Count; index++) {
				sentenceList [index].GetComponent<Text> ().material.color = new Color (1f, 1f, 1f, 0f);
			}
		}

		private void SetText()
		{
			string wordStr = stageData.parameterWord;
			word.text = wordStr;

			// Sizes the word's drag collider to the rendered text, so the player can grab it
			// anywhere on the glyphs.
			word.GetComponent<BoxCollider2D> ().size = new Vector2 (word.preferredWidth, word.preferredHeight);
			word.material.color = new Color (1f, 1f, 1f, 0f);

			string sentenceStr = stageData.parameterSentence;

            var textList = new List<string>();

			// A sentence equal to the word stays as one piece, and that piece becomes the answer
			// target.
			if (wordStr.Equals(sentenceStr))
			{
				textList.Add (sentenceStr);
			}
			else
			{
				// Splits the sentence into pieces, each consumed from the front. For word "cat"
				// and sentence "The cat sat.", the word is not before the first space, so "The "
				// is cut. The rest then starts with "cat", so "cat" is cut. No space remains after
				// index 0, so " sat." is the last piece.
				while (true) 
				{
					int wordIndex = sentenceStr.IndexOf (wordStr);
					int spaceIndex = sentenceStr.IndexOf (" ");

					if (sentenceStr.IndexOf (wordStr) == 0) {	/// wordStr의 Index가 0이면
						textList.Add (sentenceStr.Substring (0, wordStr.Length));
						sentenceStr = sentenceStr.Substring (wordStr.Length);

						if (sentenceStr.Equals (string.Empty)) {
							break;
						}
					}
					else if (spaceIndex != -1 && wordIndex != -1 && wordIndex < spaceIndex) {
						// When the word starts inside the first space-delimited chunk, such as
						// "(cat) x", the text before it and the word itself become two separate
						// pieces.
						textList.Add (sentenceStr.Substring (0, wordIndex));
						sentenceStr = sentenceStr.Substring (wordIndex);
						textList.Add (sentenceStr.Substring (0, wordStr.Length));
						sentenceStr = sentenceStr.Substring (wordStr.Length);

						if (sentenceStr.Equals (string.Empty)) {
							break;
						}
					}
					else
					{
						// The search starts at index 1, so a leading space left by the previous
						// cut stays on the front of this piece. Each piece keeps its trailing
						// space, which keeps the rendered widths in step with the spacing.
						int idx = sentenceStr.IndexOf (" ", 1);
						if (idx == -1) {
							textList.Add (sentenceStr);
							break;
						}

						textList.Add (sentenceStr.Substring (0, idx + 1));
						sentenceStr = sentenceStr.Substring (idx + 1);
					}
				}
			}

			for (int count = 0; count < textList.Count; count++) {
				// Pieces are parented to the sentence container, so the sentence Animation and the
				// container position move them all together.
				sentenceList.Add (Instantiate (sentenceWord, sentence.transform));
				sentenceList [sentenceList.Count - 1].GetComponent<Text> ().text = textList [count];
			}

			// maxLength is the summed width of the row being built; startIndex and lastIndex bound
			// that row; moveY grows by 35 for each extra row.
			float maxLength = 0f;
			int startIndex = 0;
			int lastIndex = 0;
			float moveY = 0f;

			for (int count = 0; count < textList.Count; count++) { 
				// Rows wrap when adding the next piece would pass a width of 960. The piece that
				// overflows is not added to this row but starts the next one.
				if (960f < (maxLength + sentenceList [count].GetComponent<Text> ().preferredWidth)) 
				{
					lastIndex = count;
					// This is the centre of the first piece such that the row is centred on x = 0.
					// For widths 100, 200 and 300 (total 600), the first centre is -(600-100)/2 =
					// -250. Adding half-widths then gives -100 for the second piece and 150 for
					// the third.
					float position = -(maxLength - sentenceList [startIndex].GetComponent<Text> ().preferredWidth) / 2;

					// Every row already placed moves up 70, so older rows stack above the newest
					// one.
					if (startIndex != 0) {
						for (int i = 0; i < startIndex; i++) {
							sentenceList [i].transform.localPosition += new Vector3 (0f, 70f, 0f);
						}
						moveY += 35f;
					}

					for (int i = startIndex; i < lastIndex; i++) {
						if (i != startIndex) {
							position += (sentenceList [i - 1].GetComponent<Text> ().preferredWidth + sentenceList [i].GetComponent<Text> ().preferredWidth) / 2;
						}

						sentenceList [i].transform.localPosition = new Vector3 (position, sentenceList [i].transform.localPosition.y, sentenceList [i].transform.localPosition.z);

						if (i == lastIndex - 1) {
							// Setting count to lastIndex-1 means the loop's count++ revisits the
							// piece that overflowed, now as the first piece of a fresh row with
							// maxLength 0.
							count = lastIndex - 1;
							startIndex = lastIndex;
							maxLength = 0;
						}
					}
				}
				else
				{
					maxLength += sentenceList [count].GetComponent<Text> ().preferredWidth;
				}

				// The final piece closes the last row, which is laid out with the same centring
				// and shifting as a wrapped row.
				if (count == textList.Count - 1) {
					lastIndex = textList.Count;
					float position = -(maxLength - sentenceList [startIndex].GetComponent<Text> ().preferredWidth) / 2;

					if (startIndex != 0) {
						for (int i = 0; i < startIndex; i++) {
							sentenceList [i].transform.localPosition += new Vector3 (0f, 70f, 0f);
						}
						moveY += 35f;
					}

					for (int i = startIndex; i < lastIndex; i++) {
						if (i != startIndex) {
							position += (sentenceList [i - 1].GetComponent<Text> ().preferredWidth + sentenceList [i].GetComponent<Text> ().preferredWidth) / 2;
						}

						sentenceList [i].transform.localPosition = new Vector3
						(position
							, sentenceList [i].transform.localPosition.y
							, sentenceList [i].transform.localPosition.z);
					}
				}
			}

			// The background is offset by half the accumulated row offset.
			stageManager.TextBackMove(new Vector3 (0, moveY / 2, 0));

			bool isWordCheck = true;

			for (int count = 0; count < textList.Count; count++) {
				Text text = sentenceList [count].GetComponent<Text> ();
				// Every piece moves down by moveY to centre the block vertically. With two rows,
				// the first row sits at +70 after wrapping, and after -35 the rows sit at +35 and
				// -35. All pieces also move 10 to the right.
				sentenceList [count].transform.localPosition += new Vector3 (10f, -(moveY), 0f);

				// Only the first piece containing the word becomes the target, even if the word
				// appears again later in the sentence.
				if (isWordCheck && text.text.Contains(wordStr))
				{
					BoxCollider2D boxCollider = sentenceList[count].AddComponent<BoxCollider2D>();
					// The trigger is twice as wide and three times as tall as the text, which
					// gives the dragged word a generous area in which to count as on target.
					boxCollider.size = new Vector2 (text.preferredWidth * 2f, text.preferredHeight * 3f);
					boxCollider.isTrigger = true;
					// The target is the piece's local position plus the container's local
					// position. GoBackWord snaps the word's localPosition to this value when the
					// drop hits the target.
					word.gameObject.GetComponent<IntroduceWord> ().GolePos = boxCollider.transform.localPosition + boxCollider.transform.parent.localPosition;
					answerIndex = count;

					// The closing tag goes in first, so the word's index is unchanged when the
					// opening tag is inserted. For example, "cat" becomes "cat</color>" and then
					// "<color=#FFFFFF>cat</color>".
					text.text = text.text.Insert (text.text.IndexOf(wordStr) + wordStr.Length, "</color>");
					text.text = text.text.Insert (text.text.IndexOf(wordStr), "<color=#FFFFFF>");
                    sentenceList[count].GetComponent<UITextOutline>().effectColor = new Color(0.101f, 0.345f, 0.592f, 1f);

                    // Moving the piece to the last sibling draws the target piece after its
                    // siblings, so it renders on top of them.
                    text.transform.SetAsLastSibling();

					text.material.color = new Color (1f, 1f, 1f, 0f);
					isWordCheck = false;
				}
			}
		}
			
		private System.Collections.IEnumerator CreateWordSound()
		{
			// The word clip is the first AudioClip resource matching the stage's word sound tags.
			// If there is no match, wordClip is left as it was.
			var sentenceTags = stageData.GetWordSoundTags();
			var rules = ResourceManager.Rules.ResourceFilterRules.CreateFromTags(sentenceTags);
			var soundResources = ResourceManager.ResourceDatabase.GetResources (typeof(AudioClip), rules, true);

            ResourceManager.Resource soundResource = null;
			if (soundResources != null && soundResources.Length > 0) {
				soundResource = soundResources [0];
			}

            if ((object)soundResource != null) {
                soundResource.LoadAsync<AudioClip>(true);

                float loadTimeout = 0.0f;
                // Polls once per frame and gives up after about one second of accumulated frame
                // time, logging the resource path.
                while (soundResource.IsLoading) {
                    loadTimeout += Time.deltaTime;
                    if (loadTimeout >= 1.0f) {
                        Debug.LogErrorFormat("Timed out loading word sound resource: {0}", soundResource.Path);
                        break;
                    }
                    yield return new WaitForEndOfFrame ();
                }

                // MainAsset is read even when the wait timed out, so the clip may still be null at
                // this point.
                this.wordClip = (AudioClip)soundResource.MainAsset;
            }

            if (wordClip != null) {
                // This length paces the gap between the two word playbacks in
                // GamePlayWordSoundPlay.
                this.wordClipLength = this.wordClip.length;
            }
		}

		private System.Collections.IEnumerator CreateSentenceSound()
		{
			// Mirrors CreateWordSound, but uses the sentence sound tags and fills sentenceClip and
			// sentenceClipLength.
			var sentenceTags = stageData.GetSentenceSoundTags();
			ResourceManager.Rules.ResourceFilterRules rules = ResourceManager.Rules.ResourceFilterRules.CreateFromTags(sentenceTags);

			var soundResources = ResourceManager.ResourceDatabase.GetResources (typeof(AudioClip), rules, true);
			ResourceManager.Resource soundResource = null;
            if (soundResources != null && soundResources.Length > 0) {
                soundResource = soundResources [0];
            }

            if ((object)soundResource != null) {
                soundResource.LoadAsync<AudioClip>(true);

                float loadTimeout = 0.0f;
                while (soundResource.IsLoading) {
                    loadTimeout += Time.deltaTime;
                    if (loadTimeout >= 1.0f) {
                        Debug.LogErrorFormat("Timed out loading sentence sound resource: {0}", soundResource.Path);
                        break;
                    }
                    yield return new WaitForEndOfFrame ();
                }

                this.sentenceClip = (AudioClip)soundResource.MainAsset;
            }

            if (sentenceClip != null) {
                this.sentenceClipLength = this.sentenceClip.length;
            }
		}

		/// <summary>
		/// Fades the word's material and outline linearly over timerMax (1 s), in when alpha is
		/// true and out otherwise. At 0.5 s elapsed, the alpha is 0.5 when fading in and 0.5 when
		/// fading out.
		/// </summary>
		private System.Collections.IEnumerator WordAlpha(bool alpha)
		{
			float timer = 0f;
			float timerMax = 1f;
			Color color = Color.white;

			while (true)
			{
				timer	+= Time.deltaTime;

				if (alpha) 
				{
					color = new Color (1f, 1f, 1f, timer / timerMax);
				}
				else
				{
					color = new Color (1f, 1f, 1f, 1 - timer / timerMax);
				}

				word.material.color = color;
                word.GetComponent<UITextOutline>().effectColor = color;

				// The last frame overshoots timerMax, so the colour is snapped to exactly 1 or 0
				// before the coroutine ends.
				if (timer > timerMax) {
					if (alpha) {
						color = new Color (1f, 1f, 1f, 1f);
					} else {
						color = new Color (1f, 1f, 1f, 0f);
					}

					word.material.color = color;
                    word.GetComponent<UITextOutline>().effectColor = color;
					break;
				}

				yield return new WaitForEndOfFrame ();
			}

			yield return 0;
		}

		/// <summary>
		/// Fades every sentence piece over 1 s like WordAlpha, but keeps each piece's existing RGB,
		/// so the answer piece's blue outline survives the fade.
		/// </summary>
		private System.Collections.IEnumerator SentenceAlpha(bool alpha)
		{
			float timer = 0f;
			float timerMax = 1f;
			float alphaColor = 0f;

			while (true)
			{
				timer	+= Time.deltaTime;

				if (alpha) 
				{
					alphaColor = timer / timerMax;
				}
				else
				{
					alphaColor = 1f - timer / timerMax;
				}

				for (int index = 0; index < sentenceList.Count; index++) {

					GameObject textObj = sentenceList [index];
					Text text = textObj.GetComponent<Text> ();
					text.material.color = new Color (text.material.color.r, text.material.color.g, text.material.color.b, alphaColor);
					UITextOutline textOutline = textObj.GetComponent<UITextOutline> ();
					textOutline.effectColor = new Color (textOutline.effectColor.r, textOutline.effectColor.g, textOutline.effectColor.b, alphaColor);
				}
	
				if (timer > timerMax) {
					if (alpha) 
					{
						alphaColor = 1f;
					} 
					else 
					{
						alphaColor = 0f;
					}

					for (int index = 0; index < sentenceList.Count; index++) {
						
						GameObject textObj = sentenceList [index];
						Text text = textObj.GetComponent<Text> ();
						text.material.color = new Color (text.material.color.r, text.material.color.g, text.material.color.b, alphaColor);
						UITextOutline textOutline = textObj.GetComponent<UITextOutline> ();
						textOutline.effectColor = new Color (textOutline.effectColor.r, textOutline.effectColor.g, textOutline.effectColor.b, alphaColor);
					}
					break;
				}

				yield return new WaitForEndOfFrame ();
			}

			yield return 0;
		}

		private System.Collections.IEnumerator GamePlayWordSoundPlay()
		{
			// After a 1.5 s delay, the word is played twice, with the word and the answer piece
			// pulsing together. Each playback waits the clip length plus 0.7 s.
			yield return new WaitForSeconds (1.5f);

			for (int count = 0; count < 2; count++) {
				WordSoundPlay ();
				word.GetComponent<Animation> ().Play ("TextSizeUp");
                if (answerIndex >= 0 && answerIndex < sentenceList.Count)
                {
                    sentenceList[answerIndex].GetComponent<Animation>().Play("TextSizeUp");
                }
				yield return new WaitForSeconds (wordClipLength + 0.7f);
			}

			// Step 3 is the value IntroduceWord checks before it allows dragging, so the word
			// becomes movable only after both playbacks.
			stageManager.Step = 3;

			yield return 0;
		}

		public System.Collections.IEnumerator GamePlaySentenceSoundPlay()
		{
            // The flag is raised before the initial 1 s wait, so touches during the wait are
            // ignored as well.
            isPlaySentence = true; 
			yield return new WaitForSeconds (1f);

			for (int count = 0; count < 2; count++) {
				SentenceSoundPlay ();
				sentence.GetComponent<Animation> ().Play ("TextSizeUp");
				yield return new WaitForSeconds (sentenceClipLength + 0.5f);
			}

			// After the two sentence playbacks, the stage manager is asked to show its box, and
			// then touch replays are allowed again.
			stageManager.AppearBox ();
            isPlaySentence = false;

			yield return 0;
		}

		public System.Collections.IEnumerator PlaySentence(int count)
		{
			// Plays the sentence count times back to back, holding isPlaySentence for the whole
			// run.
			isPlaySentence = true;

			for (int index = 0; index < count; index++) {
				SentenceSoundPlay();
				sentence.GetComponent<Animation> ().Play ("TextSizeUp");
				yield return new WaitForSeconds (sentenceClipLength + 0.5f);
			}

			isPlaySentence = false;

			yield return 0;
		}
			
		public void WordAlphaAnimation(bool alpha)
		{
			StartCoroutine (WordAlpha (alpha));
		}

		public void SentenceAlphaAnimation(bool alpha)
		{
			StartCoroutine (SentenceAlpha (alpha));
		}

		public void PlayWordSound()
		{
			StartCoroutine (GamePlayWordSoundPlay ());
		}

		public void PlaySentenceSound()
		{
			StartCoroutine (GamePlaySentenceSoundPlay ());
		}

		public void TouchSentence(int count)
		{
			// A touch replays the sentence once, only after the word phase (Step above 2) and only
			// when no sentence playback is running.
			if (stageManager.Step > 2 && !isPlaySentence) {
	
				StartCoroutine (PlaySentence (1));
			}
		}

		public void WordSoundPlay()
		{
			if (wordClip != null) {
				// The returned AudioSource is kept in audioSource, which holds the most recently
				// started playback.
				audioSource = audioMaster.PlayAudioClip (wordClip, CHANNEL, false, 0f, false);
			}
		}

		public void SentenceSoundPlay()
		{
			if (sentenceClip != null) {
				audioSource = audioMaster.PlayAudioClip (sentenceClip, CHANNEL, false, 0f, true);
			}

		}

		public void CardClear()
		{
			// Plays the container's "TextClear" animation, which affects every piece because they
			// are its children.
			sentence.GetComponent<Animation> ().Play ("TextClear");
		}
	}
}
