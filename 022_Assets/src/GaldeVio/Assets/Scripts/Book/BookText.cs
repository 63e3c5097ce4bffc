/*
 * Reads a paragraph aloud. Read plays each non-null sentence's clip and each frame highlights the
 * word whose start/end segment holds the elapsed time, moving firstWord on by each sentence's
 * segment count. Time does not grow while the book is paused. A clicked word plays the clip of the
 * segment at the button's index, counted across all sentences, and stays highlighted for that
 * clip's length.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Acronym
{
	/// <summary>
	/// A paragraph of a page read aloud sentence by sentence. Each sentence's start/end segments are the times of its
	/// words in the narration (with the word's own clip), matched in order to the word buttons.
	/// </summary>
	public class BookText : MonoBehaviour
	{
		public List<AudioContainer> sentences = new List<AudioContainer>();

		public List<UIWordButton> words = new List<UIWordButton>();

		public Color highlightColor = new Color(1f, 0.9f, 0.2f, 0.6f);

		private BookPage page;
		private Coroutine reading;
		private Coroutine wordHighlight;

		public void Initialize(BookPage bookPage)
		{
			page = bookPage;

			foreach(UIWordButton word in words)
			{
				word.Initialize(this);
			}
		}

		public void StartReading(Action onDone)
		{
			// Stopping first keeps at most one Read running and clears its highlights.
			StopReading();

			if(page != null)
			{
				page.SetActiveText(this);
			}

			reading = StartCoroutine(Read(onDone));
		}

		public void StopReading()
		{
			if(reading != null)
			{
				StopCoroutine(reading);
				reading = null;
			}

			ClearHighlights();
		}

		public void ClearHighlights()
		{
			foreach(UIWordButton word in words)
			{
				SetHighlight(word, false);
			}
		}

		/// <summary>
		/// Says the clicked word with its own clip, highlighted while it sounds.
		/// </summary>
		public void OnTextButtonClicked(UIWordButton button)
		{
			if(!Book.HotSpotsEnabled)
			{
				return;
			}

			// Example: the fourth button gets the fourth segment across all sentences; an index
			// past the end, or -1 for a button not in words, gives null.
			StartEnd segment = Segments.ElementAtOrDefault(words.IndexOf(button));

			if(segment == null || segment.clip == null)
			{
				return;
			}

			Book.Audio.PlayWord(segment.clip);

			if(wordHighlight != null)
			{
				StopCoroutine(wordHighlight);
			}

			wordHighlight = StartCoroutine(HighlightWord(button, segment.clip.length));
		}

		private IEnumerable<StartEnd> Segments
		{
			get { return sentences.Where(s => s != null).SelectMany(s => s.startEnds); }
		}

		private IEnumerator Read(Action onDone)
		{
			int firstWord = 0;

			foreach(AudioContainer sentence in sentences.Where(s => s != null))
			{
				Book.Audio.PlaySentence(sentence.audioClip, sentence.volume);

				// A null clip gives length 0, so that sentence lights nothing but its words still
				// count.
				float length = (sentence.audioClip != null) ? sentence.audioClip.length : 0f;

				for(float time = 0f; time < length;)
				{
					// Example: with firstWord 4, this sentence's segment 0 lights words[4];
					// segments past the word list are skipped.
					for(int i = 0; i < sentence.startEnds.Count && firstWord + i < words.Count; i++)
					{
						StartEnd segment = sentence.startEnds[i];
						SetHighlight(words[firstWord + i], time >= segment.start && time < segment.end);
					}

					yield return null;

					if(!Book.Paused)
					{
						time += Time.deltaTime;
					}
				}

				ClearHighlights();
				firstWord += sentence.startEnds.Count;
			}

			reading = null;

			if(onDone != null)
			{
				onDone();
			}
		}

		private IEnumerator HighlightWord(UIWordButton word, float duration)
		{
			SetHighlight(word, true);
			yield return new WaitForSeconds(duration);
			SetHighlight(word, false);
			wordHighlight = null;
		}

		private void SetHighlight(UIWordButton word, bool highlighted)
		{
			Image image = (word != null) ? word.GetComponent<Image>() : null;

			if(image != null)
			{
				Color color = highlighted ? highlightColor : Color.white;
				// Unhighlighted means white with alpha 0, so the image is hidden, not white.
				color.a = highlighted ? highlightColor.a : 0f;
				image.color = color;
			}
		}
	}
}
