/*
 * Each kind of sound has its own AudioSource: sentence, word and music one each, and effects take
 * any idle source from a pool that grows as needed. Play applies the current mute and counts the
 * plays of each source. A fade remembers the count it started with and gives up when the source is
 * played again, so a new clip is never faded or stopped by an old fade. StopAndClear destroys the
 * pooled effect sources and resets the counts.
 */
using System.Collections;
using System.Collections.Generic;
using HardCore.Unity;
using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// The book's audio: the narrated sentence, a clicked word, page effects and the music, with mute and fades.
    /// </summary>
    public class BookAudio : MonoBehaviour
    {
        [SerializeField]
        private AudioSource sentenceSource;

        [SerializeField]
        private AudioSource wordSource;

        [SerializeField]
        private AudioSource musicSource;

        private readonly List<AudioSource> effectSources = new List<AudioSource>();
        private readonly Dictionary<AudioSource, int> playCounts = new Dictionary<AudioSource, int>();
        private bool muted;

        public bool IsMuted { get { return muted; } }

        private void Awake()
        {
            // Sources the scene doesn't give are the book's own.
            if (sentenceSource == null) sentenceSource = gameObject.AddComponent<AudioSource>();
            if (wordSource == null) wordSource = gameObject.AddComponent<AudioSource>();
            if (musicSource == null) musicSource = gameObject.AddComponent<AudioSource>();
        }

        public void PlaySentence(AudioClip clip, float volume)
        {
            Play(sentenceSource, clip, volume);
        }

        public void PlayWord(AudioClip clip)
        {
            // A clicked word cuts off the narrated sentence, so the two never overlap. The word
            // always plays at full volume.
            sentenceSource.Stop();
            Play(wordSource, clip, 1f);
        }

        public void PlayEffect(HardCoreAudioClip effect)
        {
            if (effect == null || effect.Clip == null)
            {
                return;
            }

            // The first idle source is reused, and a new one is added only when all are busy, so
            // the pool grows to the most effects playing at once.
            AudioSource source = effectSources.Find(s => !s.isPlaying);

            if (source == null)
            {
                source = gameObject.AddComponent<AudioSource>();
                effectSources.Add(source);
            }

            Play(source, effect.Clip, 1f);
        }

        public void PlayEffects(IEnumerable<HardCoreAudioClip> effects)
        {
            // Effects that are null or have no clip are skipped one by one inside PlayEffect.
            foreach (HardCoreAudioClip effect in effects)
            {
                PlayEffect(effect);
            }
        }

        public void StopSentence()
        {
            sentenceSource.Stop();
        }

        public void FadeOutSentence(float duration)
        {
            StartCoroutine(FadeOut(sentenceSource, duration));
        }

        public void StopWord()
        {
            wordSource.Stop();
        }

        public void StopEffects()
        {
            effectSources.ForEach(s => s.Stop());
        }

        public void FadeOutEffects(float duration)
        {
            // Idle effect sources end their fade at once: the loop doesn't run, and they are
            // stopped with their volume kept.
            effectSources.ForEach(s => StartCoroutine(FadeOut(s, duration)));
        }

        public void FadeOutMusic(float duration)
        {
            StartCoroutine(FadeOut(musicSource, duration));
        }

        /// <summary>
        /// Stops every sound and forgets the effect sources.
        /// </summary>
        public void StopAndClear()
        {
            // Ends the running fades first, so none of them touches a source after it is stopped
            // or destroyed.
            StopAllCoroutines();
            StopSentence();
            StopWord();
            musicSource.Stop();
            effectSources.ForEach(s => Destroy(s));
            effectSources.Clear();
            // Sources still in use count their plays from 1 again.
            playCounts.Clear();
        }

        public void Toggle()
        {
            // The stored flag reaches sources played later too, since Play copies it onto each
            // source.
            muted = !muted;
            sentenceSource.mute = muted;
            wordSource.mute = muted;
            musicSource.mute = muted;
            effectSources.ForEach(s => s.mute = muted);
        }

        public void Pause(bool pause)
        {
            // Only the AudioSources on this object: the pooled ones and those added in Awake.
            // Serialized sources on other objects aren't paused.
            foreach (AudioSource source in GetComponents<AudioSource>())
            {
                if (pause)
                {
                    source.Pause();
                }
                else
                {
                    source.UnPause();
                }
            }
        }

        private void Play(AudioSource source, AudioClip clip, float volume)
        {
            source.clip = clip;
            source.volume = volume;
            source.mute = muted;
            source.loop = false;
            // For example, a fade starts when the sentence count is 3. PlaySentence makes it 4,
            // and the fade stops without stopping the source or changing its volume.
            playCounts[source] = PlayCount(source) + 1;
            source.Play();
        }

        private int PlayCount(AudioSource source)
        {
            int count;
            // A source never played gives 0, as TryGetValue leaves the default.
            playCounts.TryGetValue(source, out count);
            return count;
        }

        private IEnumerator FadeOut(AudioSource source, float duration)
        {
            float start = source.volume;
            int play = PlayCount(source);

            // Runs until the duration, the end of the clip, or a new play. With start 0.8 and
            // duration 2, the volume is 0.4 at time 1. A duration of zero or less stops the source
            // at once.
            for (float time = 0f; time < duration && source.isPlaying && PlayCount(source) == play; time += Time.deltaTime)
            {
                source.volume = Mathf.Lerp(start, 0f, time / duration);
                yield return null;
            }

            // A replayed source keeps the clip and volume its new Play gave it.
            if (PlayCount(source) != play)
            {
                yield break;
            }

            source.Stop();
            // The volume goes back to the value before the fade, so the source isn't left silent.
            source.volume = start;
        }
    }
}
