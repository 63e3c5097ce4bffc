using WelveTro.Assets;
using System;
using System.Collections;
using UnityEngine;

namespace WelveTro.Narration
{
    /// <summary>
    /// A sentence including the sentence audio clip and timing data for each word.
    /// </summary>
    [Serializable]
    public sealed class NarratorSentence
    {
        /// <summary>
        /// The audio clip for the whole sentence.
        /// </summary>
        [SerializeField] // Serialized for the Unity editor only.
        [Tooltip("The audio clip for the whole sentence.")]
        private AudioAssetLink audioClip;
        /// <summary>
        /// The audio clip for the whole sentence.
        /// </summary>
        public AudioAssetLink AudioLink
        {
            get => audioClip;
            set => audioClip = value;
        }

        private AudioClip loadedAudioClip;
        /// <summary>
        /// The audio clip for the whole sentence.
        /// </summary>
        public AudioClip AudioClip => loadedAudioClip;

        /// <summary>
        /// The number of words in this sentence.
        /// </summary>
        public int WordCount => words == null ? 0 : words.Length;

        /// <summary>
        /// The words in this sentence.
        /// </summary>
        [SerializeField] // Serialized for the Unity editor only.
        [Tooltip("The words in this sentence.")]
        private Word[] words;
        /// <summary>
        /// The words in this sentence.
        /// </summary>
        public Word[] Words
        {
            get => words;
            set => words = value ?? new Word[0];
        }

        /// <summary>
        /// Initializes the sentence.
        /// </summary>
        /// <param name="audioClip">The audio clip for the whole sentence.</param>
        /// <param name="words">The words in this sentence.</param>
        public NarratorSentence(AudioAssetLink audioClip, Word[] words)
        {
            if (audioClip == null)
                throw new ArgumentNullException(nameof(audioClip));

            this.audioClip = audioClip;
            this.words = words ?? new Word[0];
        }

        /// <summary>
        /// The asynchronous method for loading the audio clip for the sentence.
        /// </summary>
        /// <returns>The enumerator for the coroutine.</returns>
        private IEnumerator LoadAudioClipAsync()
        {
            var loadRequest = audioClip.LoadAsync();
            if (loadRequest != null)
            {
                if (!loadRequest.IsDone)
                    yield return loadRequest;

                if (loadRequest.IsAborted)
                    yield break;

                loadedAudioClip = loadRequest.Asset;

                if (loadedAudioClip == null)
                    Debug.LogErrorFormat("Failed to load narrator sentence audio clip: {0}", audioClip.AssetPath);
            }
            else
            {
                Debug.LogErrorFormat("Failed to load narrator sentence audio clip: {0}", audioClip.AssetPath);
            }
        }

        /// <summary>
        /// Loads all assets for the sentence synchronously.
        /// </summary>
        internal void Load()
        {
            if (audioClip != null)
            {
                loadedAudioClip = audioClip.Load();
                if (loadedAudioClip == null)
                    Debug.LogErrorFormat("Failed to load narrator sentence audio clip: {0}", audioClip.AssetPath);
            }

            if (words != null)
            {
                var numWords = words.Length;
                for (var i = 0; i < numWords; i++)
                    words[i].Load();
            }
        }

        /// <summary>
        /// Loads all assets for the sentence asynchronously.
        /// </summary>
        /// <param name="loadBehaviour">The behaviour to start the load coroutine with.</param>
        /// <param name="loadConcurrently">Specifies whether assets should be loaded concurrently. Returns when all assets have been loaded.</param>
        /// <returns>The enumerator for the load coroutine.</returns>
        internal IEnumerator LoadAsync(MonoBehaviour loadBehaviour, bool loadConcurrently)
        {
            Coroutine sentenceClipRoutine = null;
            if (audioClip != null)
            {
                var routineEnum = LoadAudioClipAsync();
                if (loadConcurrently)
                    sentenceClipRoutine = loadBehaviour.StartCoroutine(routineEnum);
                else
                    yield return routineEnum;
            }

            if (words != null)
            {
                var numWords = words.Length;
                var loadCoroutines = loadConcurrently ? new Coroutine[numWords] : null;
                for (var i = 0; i < numWords; i++)
                {
                    var routineEnum = words[i].LoadAsync();
                    if (loadConcurrently)
                        loadCoroutines[i] = loadBehaviour.StartCoroutine(routineEnum);
                    else
                        yield return routineEnum;
                }

                if (loadConcurrently)
                {
                    yield return sentenceClipRoutine;

                    for (var i = 0; i < loadCoroutines.Length; i++)
                        yield return loadCoroutines[i];
                }
            }
        }

        /// <summary>
        /// Unloads all sentence assets.
        /// </summary>
        internal void Unload()
        {
            loadedAudioClip = null;
            if (audioClip != null)
                audioClip.Unload();

            if (words != null)
            {
                var numWords = words.Length;
                for (var i = 0; i < numWords; i++)
                    words[i].Unload();
            }
        }

        /// <summary>
        /// Gets the word located at a specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the word.</param>
        /// <returns>The requested word.</returns>
        public Word GetWord(int index)
        {
            if (words == null || index < 0 || index >= words.Length)
                throw new ArgumentOutOfRangeException(nameof(index));

            return words[index];
        }

        /// <summary>
        /// A word and the timing data for the word.
        /// </summary>
        [Serializable]
        public class Word // Must not be a struct for Unity serialization.
        {
            /// <summary>
            /// The time that this word starts in the sentence audio clip.
            /// </summary>
            [SerializeField] // Serialized for the Unity editor only.
            [Tooltip("The time that this word starts in the sentence audio clip.")]
            private float startTime;
            /// <summary>
            /// The time that this word starts in the sentence audio clip.
            /// </summary>
            public float StartTime
            {
                get => startTime;
                set => startTime = value;
            }

            /// <summary>
            /// The time that this word ends in the sentence audio clip.
            /// </summary>
            [SerializeField] // Serialized for the Unity editor only.
            [Tooltip("The time that this word ends in the sentence audio clip.")]
            private float endTime;
            /// <summary>
            /// The time that this word ends in the sentence audio clip.
            /// </summary>
            public float EndTime
            {
                get => endTime;
                set => endTime = value;
            }

            /// <summary>
            /// The optional audio clip for this word. If not set, it will be clipped from the sentence.
            /// </summary>
            [SerializeField] // Serialized for the Unity editor only.
            [Tooltip("The optional audio clip for this word. If not set, it will be clipped from the sentence.")]
            private AudioAssetLink audioClip;
            /// <summary>
            /// The optional audio clip for this word. If not set, it will be clipped from the sentence.
            /// </summary>
            public AudioAssetLink AudioLink
            {
                get => audioClip;
                set => audioClip = value;
            }

            private AudioClip loadedAudioClip;
            /// <summary>
            /// The optional audio clip for this word. If not set, it will be clipped from the sentence.
            /// </summary>
            public AudioClip AudioClip => loadedAudioClip;

            /// <summary>
            /// Initializes the word without an individual audio clip.
            /// </summary>
            /// <param name="startTime">The time that this word starts in the sentence audio clip.</param>
            /// <param name="endTime">The time that this word ends in the sentence audio clip.</param>
            public Word(float startTime, float endTime)
                : this(startTime, endTime, null)
            { }

            /// <summary>
            /// Initializes the word.
            /// </summary>
            /// <param name="startTime">The time that this word starts in the sentence audio clip.</param>
            /// <param name="endTime">The time that this word ends in the sentence audio clip.</param>
            /// <param name="audioClip">The optional audio clip for this word. If not set, it will be clipped from the sentence.</param>
            public Word(float startTime, float endTime, AudioAssetLink audioClip)
            {
                this.startTime = startTime;
                this.endTime = endTime;
                this.audioClip = audioClip;
            }

            /// <summary>
            /// The asynchronous method for loading the audio clip for the word.
            /// </summary>
            /// <returns>The enumerator for the coroutine.</returns>
            private IEnumerator LoadAudioClipAsync()
            {
                var loadRequest = audioClip.LoadAsync();
                if (loadRequest != null)
                {
                    if (!loadRequest.IsDone)
                        yield return loadRequest;

                    if (loadRequest.IsAborted)
                        yield break;

                    loadedAudioClip = loadRequest.Asset;

                    if (loadedAudioClip == null)
                        Debug.LogErrorFormat("Failed to load narrator sentence word audio clip: {0}", audioClip.AssetPath);
                }
                else
                {
                    Debug.LogErrorFormat("Failed to load narrator sentence word audio clip: {0}", audioClip.AssetPath);
                }
            }

            /// <summary>
            /// Loads all assets for the word synchronously.
            /// </summary>
            internal void Load()
            {
                if (audioClip != null)
                {
                    loadedAudioClip = audioClip.Load();
                    if (loadedAudioClip == null)
                        Debug.LogErrorFormat("Failed to load narrator sentence word audio clip: {0}", audioClip.AssetPath);
                }
            }

            /// <summary>
            /// Loads all assets for the word asynchronously.
            /// </summary>
            /// <returns>The enumerator for the load coroutine.</returns>
            internal IEnumerator LoadAsync()
            {
                if (audioClip != null)
                    yield return LoadAudioClipAsync();
            }

            /// <summary>
            /// Unloads all word assets.
            /// </summary>
            internal void Unload()
            {
                loadedAudioClip = null;
                if (audioClip != null)
                    audioClip.Unload();
            }
        }
    }
}
