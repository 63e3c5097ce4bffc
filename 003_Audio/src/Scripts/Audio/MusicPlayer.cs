namespace Audio
{
	using UnityEngine;

	/// <summary>
	/// Music player that can play playlists and do basic crossfades between the tracks in those playlists.
	/// </summary>
	[AddComponentMenu("Audio/Music Player")]
	public class MusicPlayer : MonoBehaviour
	{
		/// <summary>
		/// The singleton instance if one exists, otherwise null.
		/// </summary>
		private static MusicPlayer singletonInstance;

		private AudioSource source;
		private AudioSource sourceOut;
		/// <summary>
		/// These modifiers are swapped together with the sources in FlipSourceInOut.
		/// </summary>
		private float sourceVolumeModifier = 1f;
		private float sourceOutVolumeModifier = 1f;

		[Tooltip("The channel to use in the audio master when playing the music. If empty, the audio master will not be used.")]
		[SerializeField]
		private string channel;

		[Tooltip("Instance of playlist to be used initially.")]
		[SerializeField]
		private MusicPlayerPlaylist playlist;

		[Tooltip("Crossfade time in seconds between clips in playlist.")]
		[SerializeField]
		private float crossFade;

		[Range(0f, 1f)]
		[Tooltip("Music player audio source volume will be multiplied with this value.")]
		[SerializeField]
		private float volumeModifier = 1f;

		private int playlistPlaybackIndex;
		private float pauseFadeTime;
		private float pauseFadeLength;
		private float pauseVolumeStart = 1f;
		private float pauseVolumeTarget = 1f;
		private float pauseVolumeModifier = 1f;

		/// <summary>
		/// Get the singleton instance of the music player.
		/// </summary>
		/// <value>Music player singleton instance.</value>
		public static MusicPlayer Instance { get { return singletonInstance; } }

		/// <summary>
		/// Gets or sets the music volume multiplier for the music player.
		/// </summary>
		/// <value>The music volume.</value>
		public float MusicVolume { get { return volumeModifier; } set { volumeModifier = value; } }

		/// <summary>
		/// Replace the current playlist being played by the music player.
		/// </summary>
		/// <param name="playlist">Playlist to use instead of the previous playlist.</param>
		/// <param name="crossFade">Amount in seconds for which to crossfade between clips in the new playlist.</param>
		public void SetPlaylist(MusicPlayerPlaylist playlist, float crossFade)
		{
			// Setting the same playlist again does nothing, and its crossfade time is not changed.
			if (this.playlist == playlist)
			{
				return;
			}

			this.playlist = playlist;
			this.crossFade = crossFade;
			playlistPlaybackIndex = 0;
			var clip = GetClipFromPlaylist();
			// The old track becomes sourceOut. Looping is turned off so it can reach its end and
			// fade out.
			FlipSourceInOut();
			sourceOut.loop = false;
			PreparePlayingClip(clip);
			ConfigureAudioSource(source);
		}

		/// <summary>
		/// Pause or unpause the music player for volume fading.
		/// </summary>
		/// <param name="paused">Whether to pause or unpause the music volume.</param>
		/// <param name="pauseFadeLength">Time in seconds to take to fade the volume in or out for pausing and unpausing.</param>
		public void SetPause(bool paused, float pauseFadeLength)
		{
			this.pauseFadeLength = pauseFadeLength;
			this.pauseVolumeTarget = paused ? 0f : 1f;
			this.pauseVolumeStart = pauseVolumeModifier;
			var fadeTargetDelta = Mathf.Abs(pauseVolumeTarget - pauseVolumeStart);
			if (fadeTargetDelta > 0f)
			{
				// Restarts the fade part-way so only the remaining distance takes time: with the
				// modifier at 0.25, pausing over 2 s starts the timer at 1.5 s, leaving 0.5 s.
				// With no distance left, the timer is left as it is.
				pauseFadeTime = pauseFadeLength * (1f - fadeTargetDelta);
			}

			// A zero or negative length applies the target at once, and Update's fade step never
			// runs, so it never divides by zero.
			if (pauseFadeLength <= 0f)
			{
				pauseVolumeModifier = pauseVolumeTarget;
			}
		}

		// Unity method.
		private void Awake()
		{
			if (singletonInstance != null)
			{
				Debug.LogWarning("Only one instance of music player allowed.", gameObject);
				Destroy(gameObject);
				return;
			}

			singletonInstance = this;
		}

		// Unity method.
		private void Start()
		{
			source = CreateMusicPlayerAudioSource();
			sourceOut = CreateMusicPlayerAudioSource();
			var clip = GetClipFromPlaylist();
			PreparePlayingClip(clip);
			ConfigureAudioSource(source);
			ConfigureAudioSource(sourceOut);
		}

		// Unity method.
		private void Update()
		{
			// Once the timer reaches the length, the modifier holds its last value.
			if (pauseFadeTime < pauseFadeLength)
			{
				pauseFadeTime += Time.deltaTime;
				var t = Mathf.Clamp01(pauseFadeTime / pauseFadeLength);
				pauseVolumeModifier = Mathf.Lerp(pauseVolumeStart, pauseVolumeTarget, t);
			}

			if (pauseVolumeModifier <= 0f)
			{
				if (source.isPlaying)
				{
					source.Pause();
				}

				if (sourceOut.isPlaying)
				{
					sourceOut.Pause();
				}
			}
			else
			{
				if (source.clip != null && !source.isPlaying)
				{
					source.UnPause();
				}

				if (sourceOut.clip != null && !sourceOut.isPlaying)
				{
					sourceOut.UnPause();
				}
			}

			if (source.clip != null && !source.loop)
			{
				var remain = source.clip.length - source.time;
				// Switches tracks when the crossfade window is reached, or when the clip has
				// stopped on its own while not paused, which is how tracks advance when there is
				// no crossfade.
				if (remain <= crossFade || (pauseVolumeModifier > 0f && !source.isPlaying))
				{
					// Flips first, so the ending track moves to sourceOut and keeps fading out
					// while the next track starts on the other source.
					FlipSourceInOut();
					playlistPlaybackIndex++;
					var clip = GetClipFromPlaylist();
					PreparePlayingClip(clip);
				}
			}

			var sourceOutMod = 1f;
			var sourceInMod = 1f;
			if (crossFade > 0f)
			{
				if (sourceOut != null && sourceOut.clip != null)
				{
					var factor = ComputeCrossFadeOut(sourceOut.clip.length, sourceOut.time, crossFade);
					sourceOutMod = factor;
					if (factor <= 0f)
					{
						// Stops the outgoing source once it has fully faded, so it does not keep
						// playing silently.
						sourceOut.Stop();
					}
				}

				if (source != null && source.clip != null)
				{
					sourceInMod = ComputeCrossFadeIn(source.time, crossFade);
				}
			}

			// Example: pause 0.5, fade-in 0.4, clip 1 and music 0.8 give a volume of 0.16.
			source.volume = pauseVolumeModifier * sourceInMod * sourceVolumeModifier * volumeModifier;
			sourceOut.volume = pauseVolumeModifier * sourceOutMod * sourceOutVolumeModifier * volumeModifier;
		}

		// Unity method.
		private void OnDestroy()
		{
			// Clears the instance only if it is this one, so a destroyed duplicate leaves the real
			// instance in place.
			if (object.Equals(singletonInstance, this))
			{
				singletonInstance = null;
			}
		}

		// Gets the next clip from the playlist.
		private MusicPlayerClip GetClipFromPlaylist()
		{
			MusicPlayerClip clip = null;

			if (playlist != null && playlist.Length > 0)
			{
				// The modulo wraps the index, so the playlist repeats from the start.
				clip = playlist.Clips[playlistPlaybackIndex % playlist.Length];
			}

			return clip;
		}

		// Prepares the current source audio clip (sets the clip and sets volume).
		// If a clip is missing from the playlist the clip stops playing.
		private void PreparePlayingClip(MusicPlayerClip clip)
		{
			// With no crossfade, the outgoing track is cut off and cleared instead of fading.
			if (crossFade <= 0f && sourceOut.isPlaying)
			{
				sourceOut.Stop();
				sourceOut.clip = null;
			}

			if (clip != null && clip.Clip != null)
			{
				sourceVolumeModifier = clip.VolumeModifier;
				source.clip = clip.Clip;
				source.Play();
			}
			else
			{
				source.clip = null;
			}
		}

		// Prepares the audio source after a playlist change.
		private void ConfigureAudioSource(AudioSource source)
		{
			if (source == null)
			{
				return;
			}

			var playlistLength = 0;
			if (playlist != null)
			{
				playlistLength = playlist.Length;
			}

			// A single-clip playlist loops on its own source, so Update never switches tracks for
			// it.
			source.loop = playlistLength == 1;
			source.time = 0f;
		}

		// Flips the source out and in positions.
		private void FlipSourceInOut()
		{
			var oldSource = source;
			source = sourceOut;
			sourceOut = oldSource;
			var sourceVol = sourceVolumeModifier;
			sourceVolumeModifier = sourceOutVolumeModifier;
			sourceOutVolumeModifier = sourceVol;
		}

		// Creates an audio source for the music player.
		private AudioSource CreateMusicPlayerAudioSource()
		{
			GameObject child = new GameObject("AudioSource");
			child.transform.SetParent(transform);
			var source = child.AddComponent<AudioSource>();
			source.playOnAwake = false;
			source.loop = false;
			source.spatialBlend = 0f;
			if (!string.IsNullOrEmpty(channel))
			{
				var mixer = AudioMaster.GetAudioMaster();
				if (mixer != null)
				{
					source.outputAudioMixerGroup = mixer.FindChannel(channel);
				}
			}
			return source;
		}

		// Computes the volume level to set on the fading out source.
		// The crossfade resolution is configured in Update.
		private static float ComputeCrossFadeOut(float clipLength, float clipPlaybackTime, float crossFadeSeconds)
		{
			float crossVolume = 0f;
			var remain = clipLength - clipPlaybackTime;
			if (remain <= crossFadeSeconds)
			{
				// Example: with a 2 s crossfade and 0.5 s left, the volume is 0.25. Before the
				// window it stays 0.
				crossVolume = Mathf.Clamp01(remain / crossFadeSeconds);
			}
			return crossVolume;
		}

		private static float ComputeCrossFadeIn(float clipPlaybackTime, float crossFadeSeconds)
		{
			return Mathf.Clamp01(clipPlaybackTime / crossFadeSeconds);
		}
	}
}
