/*
 * Loads an AudioClip through the resource pipeline into the AudioSource on the same GameObject and
 * can play it once it is loaded. CanLoad finds the AudioSource, FinishLoadRequest assigns the clip
 * and may start playback, and OnReleased stops the source and detaches the clip. The static
 * Play2DSound and PlaySoundAtPoint helpers all go through PlayResourceSound. That method builds a
 * throwaway GameObject, and Update destroys it once loading is done and the source has stopped
 * playing.
 */
using System;
using ResourceManager.Rules;
using UnityEngine;
using UnityEngine.Audio;

namespace ResourceManager.Components
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(AudioSource))]
    [AddComponentMenu("Driftwood Games/Resource Manager/Resource Sound")]
    public sealed class ResourceSound : ResourceBehaviour
    {
        /// <summary>
        /// Name given to every GameObject created by PlayResourceSound.
        /// </summary>
        private const string InstanceGameObjectName = "_ResourceSound_";

        [Tooltip("If the sound should be played once it has been fully loaded.")]
        [SerializeField]
        private bool playWhenLoaded = false;
        private AudioSource audioSource;
        /// <summary>
        /// Set only by PlayResourceSound, so Update never destroys a sound that was placed by hand
        /// in a scene.
        /// </summary>
        private bool destroyWhenFinishedPlaying;

        public override Type AssetType
        {
            get
            {
                return typeof(AudioClip);
            }
        }

        public bool PlayWhenLoaded
        {
            get
            {
                return playWhenLoaded;
            }

            set
            {
                playWhenLoaded = value;
            }
        }

        protected override string ResourceTypeName
        {
            get
            {
                return "sound";
            }
        }

        private void Update()
        {
            // Nothing is checked until loading is done, so a source that has not started yet does
            // not count as finished.
            if (!IsDone)
            {
                return;
            }

            // A null source also counts as finished, which covers the state after OnReleased has
            // cleared the reference.
            if (audioSource == null || !audioSource.isPlaying)
            {
                OnFinishedPlayingSound();
            }
        }

        private void OnFinishedPlayingSound()
        {
            if (destroyWhenFinishedPlaying == true)
            {
                Destroy(gameObject);
            }
        }

        private static ResourceSound PlayResourceSound(ResourceFilterRules rules, Vector3 position, float volume, float spatialBlend, AudioMixerGroup mixerGroup, bool assumePreloaded)
        {
            if (rules == null)
            {
                throw new ArgumentNullException("rules");
            }

            // Outside play mode no object is created and null is returned, so callers must handle
            // a null result.
            if (!Application.isPlaying)
            {
                return null;
            }

            // The object is created at the requested position with both components already
            // attached, so the GetComponent calls below find them.
            GameObject soundObject = new GameObject(InstanceGameObjectName, new[] { typeof(AudioSource), typeof(ResourceSound) }) { transform = { position = position } };
            AudioSource source = soundObject.GetComponent<AudioSource>();
            source.volume = volume;
            source.outputAudioMixerGroup = mixerGroup;
            // A spatialBlend of 0 makes the source fully 2D and 1 makes it fully 3D; the public
            // helpers pass only these two values.
            source.spatialBlend = spatialBlend;

            ResourceSound resourceSound = soundObject.GetComponent<ResourceSound>();

            resourceSound.Rules = rules;
            resourceSound.AssumePreloaded = assumePreloaded;
            // All settings are made before Respawn, so FinishLoadRequest sees playWhenLoaded as
            // true and starts the clip.
            resourceSound.PlayWhenLoaded = true;
            resourceSound.destroyWhenFinishedPlaying = true;
            resourceSound.Respawn(false);

            return resourceSound;
        }

        protected override void OnReleased()
        {
            // Stops playback and drops both the clip and the cached source; CanLoad fetches the
            // source again on the next load.
            if (audioSource != null)
            {
                if (audioSource.isPlaying)
                {
                    audioSource.Stop();
                }
                audioSource.clip = null;
                audioSource = null;
            }
        }

        protected override bool CanLoad(out string error)
        {
            // The AudioSource is looked up lazily and cached for FinishLoadRequest and OnReleased.
            if (audioSource == null)
            {
                audioSource = GetComponent<AudioSource>();
            }

            if (audioSource != null)
            {
                error = null;
                return true;
            }
            error = "There is no audio source component available.";
            return false;
        }

        protected override bool FinishLoadRequest(ResourceLoadRequest loadRequest, UnityEngine.Object loadedAsset, out UnityEngine.Object spawnedObject, out string error)
        {
            // No separate object is spawned, because the clip plays on this object's own
            // AudioSource, so spawnedObject is always null.
            spawnedObject = null;
            if (audioSource == null)
            {
                error = "There is no audio source component available.";
                return false;
            }

            AudioClip audio = loadedAsset as AudioClip;

            // Any asset that is not an AudioClip fails the request with an error that names its
            // actual type.
            if (audio != null)
            {
                audioSource.clip = audio;

                if (playWhenLoaded)
                {
                    audioSource.Play();
                }
                error = null;
                return true;
            }
            else
            {
                error = string.Format("The loaded asset is not an AudioClip. Asset type: {0}", loadedAsset.GetType().FullName);
                return false;
            }
        }

        /// <summary>
        /// Spawns an effect-free 2D sound in the scene based on the given tags.
        /// </summary>
        public static ResourceSound Play2DSound(string[] tags, float volume = 1f, AudioMixerGroup mixerGroup = null, bool assumePreloaded = false)
        {
            return PlayResourceSound(ResourceFilterRules.CreateFromTags(tags), Vector3.zero, volume, 0f, mixerGroup, assumePreloaded);
        }

        /// <summary>
        /// Spawns an effect-free 2D sound in the scene with the given rules.
        /// </summary>
        public static ResourceSound Play2DSound(ResourceFilterRules rules, float volume = 1f, AudioMixerGroup mixerGroup = null, bool assumePreloaded = false)
        {
            return PlayResourceSound(rules, Vector3.zero, volume, 0f, mixerGroup, assumePreloaded);
        }

        /// <summary>
        /// Spawns an effect-free sound in the scene based on the given tags.
        /// </summary>
        public static ResourceSound PlaySoundAtPoint(string[] tags, Vector3 position, float volume = 1f, AudioMixerGroup mixerGroup = null, bool assumePreloaded = false)
        {
            return PlayResourceSound(ResourceFilterRules.CreateFromTags(tags), position, volume, 1f, mixerGroup, assumePreloaded);
        }

        /// <summary>
        /// Spawns an effect-free sound in the scene with the given rules.
        /// </summary>
        public static ResourceSound PlaySoundAtPoint(ResourceFilterRules rules, Vector3 position, float volume = 1f, AudioMixerGroup mixerGroup = null, bool assumePreloaded = false)
        {
            return PlayResourceSound(rules, position, volume, 1f, mixerGroup, assumePreloaded);
        }
    }
}
