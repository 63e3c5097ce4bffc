/*
 * Plays one audio clip as an animation step through a named channel of an audio master, and ties
 * the clip's lifetime to page loading. Load or LoadAsync fill loadedAudioClip from the asset link,
 * and Unload clears it. Start fetches the audio master, and OnStart then asks it to play the
 * loaded clip. The returned source is kept so that pause, resume and stop act on it. Start must
 * have run and the clip must be loaded before the animation starts, since PlayClip does nothing
 * without a loaded clip.
 */
using System.Collections;
using Audio;
using WelveTro.Assets;
using WelveTro.Pages;
using UnityEngine;

namespace WelveTro.Animation
{
    /// <summary>
    /// The AnimationSound class plays an audio clip in an animation sequence.
    /// </summary>
    [AddComponentMenu("WelveTro/Animation/AnimationSound")]
    public class AnimationSound : AnimationBase, IPageObject
    {
        /// <summary>
        /// The audio channel to use in the audio master.
        /// </summary>
        [Tooltip("The audio channel to use in the audio master.")]
        [SerializeField]
        private string channel = "Master";

        /// <summary>
        /// The audio clip to play.
        /// </summary>
        [Tooltip("The audio clip to play.")]
        [SerializeField]
        private AudioAssetLink audioClip;

        /// <summary>
        /// The volume to play the audio clip with.
        /// </summary>
        [Tooltip("The volume to play the audio clip with.")]
        [SerializeField]
        [Range(0f, 1f)]
        private float volume = 1f;

        /// <summary>
        /// The time in seconds to fade in the audio clip to the desired volume.
        /// </summary>
        [Tooltip("The time in seconds to fade in the audio clip to the desired volume.")]
        [SerializeField]
        private float fadeInTime;

        /// <summary>
        /// The time in seconds to fade out the audio clip to zero volume.
        /// </summary>
        [Tooltip("The time in seconds to fade out the audio clip to zero volume.")]
        [SerializeField]
        private float fadeOutTime;

        /// <summary>
        /// audioSource is the source returned for the current play and is null when nothing is
        /// playing, which pause, resume and stop all check.
        /// </summary>
        private AudioMaster audioMaster;
        private AudioSource audioSource;

        /// <summary>
        /// Set by Load or LoadAsync and cleared by Unload; null means PlayClip plays nothing.
        /// </summary>
        private AudioClip loadedAudioClip;

        public override bool CanSetLength
        {
            get { return false; }
        }

        public AudioAssetLink AudioClip
        {
            get { return audioClip; }
            set { audioClip = value; }
        }

        public float Volume
        {
            get { return volume; }
            set { volume = value; }
        }

        protected void Start()
        {
            audioMaster = AudioMaster.GetAudioMaster();
        }

        private void PlayClip()
        {
            if (loadedAudioClip != null)
            {
                // The source is kept so StopClip can later fade it out over fadeOutTime.
                audioSource = audioMaster.PlayAudioClip(loadedAudioClip, channel, false, fadeInTime, true);
            }
        }

        private void StopClip()
        {
            if (audioSource != null)
            {
                audioMaster.StopAudioSource(audioSource, fadeOutTime);
                // Clearing the reference makes a second stop a no-op and keeps pause and resume
                // off a source already handed back to the master.
                audioSource = null;
            }
        }

        void IPageObject.Load()
        {
            loadedAudioClip = audioClip.Load();
            if (loadedAudioClip == null)
            {
                Debug.LogErrorFormat(this, "Failed to load animation sound audio clip: {0}", audioClip.AssetPath);
            }
        }

        IEnumerator IPageObject.LoadAsync(bool loadConcurrently)
        {
            // A null request is logged as a failed load. A request that is already done is read
            // without yielding. An aborted request leaves loadedAudioClip unchanged and logs
            // nothing.
            var loadRequest = audioClip.LoadAsync();
            if (loadRequest != null)
            {
                if (!loadRequest.IsDone)
                {
                    yield return loadRequest;
                }

                if (loadRequest.IsAborted)
                {
                    yield break;
                }

                loadedAudioClip = loadRequest.Asset;
                if (loadedAudioClip == null)
                {
                    Debug.LogErrorFormat(this, "Failed to load animation sound audio clip: {0}", audioClip.AssetPath);
                }
            }
            else
            {
                Debug.LogErrorFormat(this, "Failed to load animation sound audio clip: {0}", audioClip.AssetPath);
            }
        }

        void IPageObject.Unload()
        {
            // The clip is cleared before the link is unloaded, so a later OnStart plays nothing
            // rather than an unloaded asset.
            loadedAudioClip = null;
            audioClip.Unload();
        }

        void IPageObject.EnableEditorPreview()
        {
        }

        void IPageObject.DisableEditorPreview()
        {
        }
        

        void IPageObject.PrepareForBuild()
        {
        }

        protected override void OnStart()
        {
            base.OnStart();

            PlayClip();
        }

        protected override void OnPaused()
        {
            base.OnPaused();

            if (audioSource != null)
            {
                audioSource.Pause();
            }
        }

        protected override void OnResumed()
        {
            base.OnResumed();

            if (audioSource != null)
            {
                audioSource.UnPause();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();

            StopClip();
        }

        /// <summary>
        /// Stopping here ends the step after one pass of its length, and OnStop fades the clip out.
        /// </summary>
        protected override void OnAnimationRepeat()
        {
            base.OnAnimationRepeat();

            // just stop, don't repeat
            Stop();
        }

        /// <summary>
        /// The audio source drives playback, so nothing changes per frame.
        /// </summary>
        protected override void UpdateAnimation(float normalizedTime)
        {
            // do nothing.
        }
    }
}
