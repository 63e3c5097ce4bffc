using Audio;
using WelveTro.Pages;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WelveTro.Narration
{
    /// <summary>
    /// Reads the texts of a book page aloud through the audio master, sentence by sentence and word by word.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class Narrator : MonoBehaviour
    {
        /// <summary>
        /// The audio channel to use in the audio master.
        /// </summary>
        [Tooltip("The audio channel to use in the audio master.")]
        [SerializeField]
        private string channel = "Master";

        private readonly List<NarratorSentence> loadedSentences = new List<NarratorSentence>();
        private Coroutine readCoroutine;
        private AudioSource audioSource;
        private bool isReading;

        /// <summary>
        /// True while a page is being read.
        /// </summary>
        public bool IsReading => isReading;

        /// <summary>
        /// Reads the texts of the page, stopping any reading in progress.
        /// </summary>
        /// <param name="page">The page to read.</param>
        public void ReadPage(BookPage page)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));

            StopReading();
            isReading = true;
            readCoroutine = StartCoroutine(Read(page));
        }

        /// <summary>
        /// Stops reading and unloads the sentences that were read.
        /// </summary>
        public void StopReading()
        {
            if (readCoroutine != null)
            {
                StopCoroutine(readCoroutine);
                readCoroutine = null;
            }

            StopClip();

            foreach (var sentence in loadedSentences)
                sentence.Unload();
            loadedSentences.Clear();

            isReading = false;
        }

        /// <summary>
        /// Loads and reads each sentence of the page's texts in order.
        /// </summary>
        /// <param name="page">The page to read.</param>
        /// <returns>The enumerator for the reading coroutine.</returns>
        private IEnumerator Read(BookPage page)
        {
            var texts = page.PageTexts ?? new BookPageText[0];
            foreach (var text in texts)
            {
                if (text == null || text.Sentences == null)
                    continue;

                foreach (var sentence in text.Sentences)
                {
                    if (sentence == null)
                        continue;

                    loadedSentences.Add(sentence);
                    yield return sentence.LoadAsync(this, true);
                    yield return ReadSentence(sentence);
                }
            }

            readCoroutine = null;
            StopReading();
        }

        /// <summary>
        /// Plays a sentence: each word when its time in the sentence comes, from its own clip or clipped from the
        /// sentence's clip; a sentence without words is played whole.
        /// </summary>
        /// <param name="sentence">The sentence to read.</param>
        /// <returns>The enumerator for the coroutine.</returns>
        private IEnumerator ReadSentence(NarratorSentence sentence)
        {
            if (sentence.WordCount == 0)
            {
                PlayClip(sentence.AudioClip, 0f);
                while (audioSource != null && audioSource.isPlaying)
                    yield return null;
                StopClip();
                yield break;
            }

            var sentenceTime = 0f;
            for (var i = 0; i < sentence.WordCount; i++)
            {
                var word = sentence.GetWord(i);
                while (sentenceTime < word.StartTime)
                {
                    yield return null;
                    sentenceTime += Time.deltaTime;
                }

                if (word.AudioClip != null)
                    PlayClip(word.AudioClip, 0f);
                else
                    PlayClip(sentence.AudioClip, word.StartTime);

                while (sentenceTime < word.EndTime && audioSource != null && audioSource.isPlaying)
                {
                    yield return null;
                    sentenceTime += Time.deltaTime;
                }
                StopClip();
            }
        }

        /// <summary>
        /// Plays a clip from the given time on.
        /// </summary>
        /// <param name="clip">The clip to play.</param>
        /// <param name="time">The time in the clip to start at.</param>
        private void PlayClip(AudioClip clip, float time)
        {
            if (clip == null)
                return;

            var audioMaster = AudioMaster.GetAudioMaster();
            if (audioMaster == null)
            {
                Debug.LogError("The narrator needs an audio master to read.", this);
                return;
            }

            audioSource = audioMaster.PlayAudioClip(clip, channel, false, 0f, false);
            audioSource.time = time;
        }

        /// <summary>
        /// Stops the clip playing, if any.
        /// </summary>
        private void StopClip()
        {
            if (audioSource == null)
                return;

            var audioMaster = AudioMaster.GetAudioMaster();
            if (audioMaster != null)
                audioMaster.StopAudioSource(audioSource, 0f);
            audioSource = null;
        }
    }
}
