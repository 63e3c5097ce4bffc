namespace Audio
{
	using System.Collections.Generic;
	using ResourceManager;
	using ResourceManager.Rules;
	using UnityEngine;
	using UnityEngine.Audio;

	/// <summary>
	/// Plays audio clips and resource sounds on the channels of the audio mixers, the groups named by the channel names.
	/// Every sound played is an audio player that can fade in when it starts and fade out when it is stopped.
	/// </summary>
	[AddComponentMenu("Audio/Audio Master")]
	public class AudioMaster : MonoBehaviour
	{
		/// <summary>
		/// How a new sound behaves if something is already playing on the given audio source.
		/// </summary>
		public enum AudioSourcePlayMode
		{
			/// <summary>
			/// Stop what is playing and play the new sound.
			/// </summary>
			Replace,

			/// <summary>
			/// Keep what is playing and do not play the new sound.
			/// </summary>
			Skip
		}

		/// <summary>
		/// The singleton instance if one exists, otherwise null.
		/// </summary>
		private static AudioMaster singletonInstance;

		[Tooltip("The audio mixers whose groups are the channels sounds are played on.")]
		[SerializeField]
		private AudioMixer[] mixers;

		private readonly List<AudioPlayer> players = new List<AudioPlayer>();

		/// <summary>
		/// Gets the audio master of the scene.
		/// </summary>
		/// <returns>The audio master, or null if there is none.</returns>
		public static AudioMaster GetAudioMaster()
		{
			return singletonInstance;
		}

		/// <summary>
		/// Finds the mixer group of a channel.
		/// </summary>
		/// <param name="channel">The name of the mixer group.</param>
		/// <returns>The mixer group, or null if no mixer has a group of that name.</returns>
		public AudioMixerGroup FindChannel(string channel)
		{
			if (string.IsNullOrEmpty(channel) || mixers == null)
			{
				return null;
			}

			foreach (AudioMixer mixer in mixers)
			{
				if (mixer == null)
				{
					continue;
				}

				foreach (AudioMixerGroup group in mixer.FindMatchingGroups(channel))
				{
					if (group.name == channel)
					{
						return group;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Plays an audio clip on a new audio player.
		/// </summary>
		/// <param name="clip">The clip to play.</param>
		/// <param name="channel">The channel to play on.</param>
		/// <param name="loop">Whether the clip loops.</param>
		/// <param name="fade">Time in seconds to fade the clip in.</param>
		/// <param name="exclusive">Whether the other sounds on the channel stop (fading out for the same time).</param>
		/// <returns>The audio source playing the clip, or null if there is no clip.</returns>
		public AudioSource PlayAudioClip(AudioClip clip, string channel, bool loop, float fade, bool exclusive)
		{
			if (clip == null)
			{
				Debug.LogError("AudioMaster can't play an audio clip that is null.");
				return null;
			}

			AudioPlayer player = CreatePlayer(clip.name, channel, loop, fade, exclusive);
			player.Source.clip = clip;
			player.Source.Play();
			return player.Source;
		}

		/// <summary>
		/// Plays a sound resource having all the tags on a new audio player, once it is loaded.
		/// </summary>
		/// <returns>The audio source playing the sound, or null if no sound resource has the tags.</returns>
		public AudioSource PlayResourceSound(string[] tags, string channel, bool loop, float fade, bool exclusive)
		{
			return PlayResourceSound(RulesFromTags(tags), channel, loop, fade, exclusive);
		}

		/// <summary>
		/// Plays a sound resource matching the rules on a new audio player, once it is loaded.
		/// </summary>
		/// <returns>The audio source playing the sound, or null if no sound resource matches the rules.</returns>
		public AudioSource PlayResourceSound(ResourceFilterRules rules, string channel, bool loop, float fade, bool exclusive)
		{
			Resource resource = FindSoundResource(rules);
			if (resource == null)
			{
				return null;
			}

			AudioPlayer player = CreatePlayer(resource.Name, channel, loop, fade, exclusive);
			LoadSound(player, resource);
			return player.Source;
		}

		/// <summary>
		/// Plays an audio clip on the given audio source, sent to the channel.
		/// </summary>
		/// <returns>Whether the clip was played.</returns>
		public bool PlayAudioClipOnSource(AudioClip clip, AudioSource source, string channel, AudioSourcePlayMode playMode)
		{
			if (clip == null || source == null || !CanPlayOn(source, playMode))
			{
				return false;
			}

			TakeSource(source, channel);
			source.clip = clip;
			source.Play();
			return true;
		}

		/// <summary>
		/// Plays a sound resource having all the tags on the given audio source, sent to the channel, once it is loaded.
		/// </summary>
		/// <returns>Whether a sound resource was found and is played.</returns>
		public bool PlayResourceSoundOnSource(string[] tags, AudioSource source, string channel, AudioSourcePlayMode playMode)
		{
			return PlayResourceSoundOnSource(RulesFromTags(tags), source, channel, playMode);
		}

		/// <summary>
		/// Plays a sound resource matching the rules on the given audio source, sent to the channel, once it is loaded.
		/// </summary>
		/// <returns>Whether a sound resource was found and is played.</returns>
		public bool PlayResourceSoundOnSource(ResourceFilterRules rules, AudioSource source, string channel, AudioSourcePlayMode playMode)
		{
			if (source == null || !CanPlayOn(source, playMode))
			{
				return false;
			}

			Resource resource = FindSoundResource(rules);
			if (resource == null)
			{
				return false;
			}

			LoadSound(TakeSource(source, channel), resource);
			return true;
		}

		/// <summary>
		/// Stops an audio source, fading it out first. The audio master's own players are destroyed once stopped.
		/// </summary>
		/// <param name="source">The audio source to stop.</param>
		/// <param name="fade">Time in seconds to fade out.</param>
		public void StopAudioSource(AudioSource source, float fade)
		{
			if (source == null)
			{
				return;
			}

			AudioPlayer player = FindPlayer(source);
			if (player == null)
			{
				player = new AudioPlayer(source, null, false);
				players.Add(player);
			}

			StopPlayer(player, fade);
		}

		/// <summary>
		/// Stops all audio players, fading them out first, and destroys the audio master's own players.
		/// </summary>
		/// <param name="fade">Time in seconds to fade out.</param>
		public void ClearAudioPlayers(float fade)
		{
			foreach (AudioPlayer player in players.ToArray())
			{
				StopPlayer(player, fade);
			}
		}

		/// <summary>
		/// Sets an exposed parameter of the mixer a channel belongs to.
		/// </summary>
		/// <param name="channel">The channel.</param>
		/// <param name="parameter">The exposed parameter (usually Volume).</param>
		/// <param name="value">The value to set.</param>
		public void SetChannelParameterValue(string channel, string parameter, float value)
		{
			AudioMixerGroup group = FindChannel(channel);
			if (group == null)
			{
				Debug.LogWarningFormat("AudioMaster has no channel {0}.", channel);
				return;
			}

			if (!group.audioMixer.SetFloat(parameter, value))
			{
				Debug.LogWarningFormat("The mixer of channel {0} has no exposed parameter {1}.", channel, parameter);
			}
		}

		// Unity method.
		private void Awake()
		{
			if (singletonInstance != null)
			{
				Debug.LogWarning("Only one instance of audio master allowed.", gameObject);
				Destroy(gameObject);
				return;
			}

			singletonInstance = this;

			// Senders on the communicator's AudioMaster channel reach the audio master through the audio communicator.
			AudioCommunicator.GetAudioCommunicator();
		}

		// Unity method.
		private void Update()
		{
			for (int i = players.Count - 1; i >= 0; i--)
			{
				AudioPlayer player = players[i];
				if (player.Source == null)
				{
					player.Release();
					players.RemoveAt(i);
					continue;
				}

				if (player.LoadRequest != null)
				{
					if (!player.LoadRequest.IsDone)
					{
						continue;
					}

					PlayLoadedSound(player);
				}

				player.UpdateFade(Time.deltaTime);

				if (player.IsFinished)
				{
					player.Release();
					players.RemoveAt(i);
					if (player.Owned)
					{
						Destroy(player.Source.gameObject);
					}
				}
			}
		}

		// Unity method.
		private void OnDestroy()
		{
			if (object.Equals(singletonInstance, this))
			{
				singletonInstance = null;
			}

			foreach (AudioPlayer player in players)
			{
				player.Release();
			}

			players.Clear();
		}

		// Creates an audio player of the audio master, a child object with an audio source sent to the channel.
		private AudioPlayer CreatePlayer(string soundName, string channel, bool loop, float fade, bool exclusive)
		{
			if (exclusive)
			{
				foreach (AudioPlayer other in players.ToArray())
				{
					if (other.Channel == channel)
					{
						StopPlayer(other, fade);
					}
				}
			}

			GameObject child = new GameObject("AudioPlayer " + soundName);
			child.transform.SetParent(transform);
			var source = child.AddComponent<AudioSource>();
			source.playOnAwake = false;
			source.loop = loop;
			source.spatialBlend = 0f;
			source.outputAudioMixerGroup = FindChannel(channel);
			if (source.outputAudioMixerGroup == null)
			{
				Debug.LogWarningFormat("AudioMaster has no channel {0}, the sound {1} is played without one.", channel, soundName);
			}

			var player = new AudioPlayer(source, channel, true);
			players.Add(player);
			source.volume = 0f;
			player.Fade(1f, fade, false);
			return player;
		}

		// Gets the player of an audio source given to the audio master, cancelling what it did before.
		private AudioPlayer TakeSource(AudioSource source, string channel)
		{
			AudioPlayer player = FindPlayer(source);
			if (player == null)
			{
				player = new AudioPlayer(source, channel, false);
				players.Add(player);
			}
			else
			{
				player.Release();
				player.Channel = channel;
				player.Fade(player.Volume, 0f, false);
			}

			source.outputAudioMixerGroup = FindChannel(channel);
			return player;
		}

		private bool CanPlayOn(AudioSource source, AudioSourcePlayMode playMode)
		{
			if (playMode != AudioSourcePlayMode.Skip)
			{
				return true;
			}

			AudioPlayer player = FindPlayer(source);
			return !source.isPlaying && (player == null || player.LoadRequest == null);
		}

		private AudioPlayer FindPlayer(AudioSource source)
		{
			return players.Find(p => p.Source == source);
		}

		private void StopPlayer(AudioPlayer player, float fade)
		{
			if (player.LoadRequest != null)
			{
				player.Release();
				player.Source.Stop();
				return;
			}

			player.Fade(0f, fade, true);
		}

		// Starts loading the sound on the player; it plays once loaded.
		private static void LoadSound(AudioPlayer player, Resource resource)
		{
			player.Resource = resource;
			resource.AddReference(player);
			player.LoadRequest = resource.LoadAsync<AudioClip>(true);
			if (player.LoadRequest.IsDone)
			{
				PlayLoadedSound(player);
			}
		}

		private static void PlayLoadedSound(AudioPlayer player)
		{
			ResourceLoadRequest loadRequest = player.LoadRequest;
			player.LoadRequest = null;
			AudioClip clip = loadRequest.Asset as AudioClip;
			if (loadRequest.HasError || clip == null)
			{
				Debug.LogErrorFormat("AudioMaster failed to load the sound {0}: {1}", loadRequest.Resource, loadRequest.Error);
				return;
			}

			player.Source.clip = clip;
			player.Source.Play();
		}

		private static Resource FindSoundResource(ResourceFilterRules rules)
		{
			if (rules == null)
			{
				Debug.LogError("AudioMaster can't find a sound resource without rules.");
				return null;
			}

			Resource resource = ResourceDatabase.GetRandomResource(typeof(AudioClip), rules);
			if (resource == null)
			{
				Debug.LogWarning("AudioMaster found no sound resource matching the rules.");
			}

			return resource;
		}

		private static ResourceFilterRules RulesFromTags(string[] tags)
		{
			return tags != null ? ResourceFilterRules.CreateFromTags(tags) : null;
		}

		/// <summary>
		/// An audio source played by the audio master: its fade, and the sound resource it plays.
		/// </summary>
		private sealed class AudioPlayer : IResourceReference
		{
			private float fadeFrom;
			private float fadeTo;
			private float fadeLength;
			private float fadeTime;
			private bool stopWhenFaded;
			private bool fading;

			public AudioPlayer(AudioSource source, string channel, bool owned)
			{
				Source = source;
				Channel = channel;
				Owned = owned;
				Volume = owned ? 1f : source.volume;
			}

			public AudioSource Source { get; private set; }

			public string Channel { get; set; }

			// Whether the audio master made the audio source, and destroys it when it has finished.
			public bool Owned { get; private set; }

			// The volume the player fades in to.
			public float Volume { get; private set; }

			public Resource Resource { get; set; }

			public ResourceLoadRequest LoadRequest { get; set; }

			// Stopped, or played to its end; a paused source is not finished.
			public bool IsFinished
			{
				get
				{
					return LoadRequest == null && !Source.isPlaying
						&& (Source.clip == null || Source.time <= 0f || Source.time >= Source.clip.length);
				}
			}

			public GameObject GameObject { get { return Source != null ? Source.gameObject : null; } }

			public int InstanceID { get { return GetHashCode(); } }

			public void Fade(float to, float length, bool stop)
			{
				fadeFrom = Source.volume;
				fadeTo = to;
				fadeLength = length;
				fadeTime = 0f;
				stopWhenFaded = stop;
				fading = true;
				UpdateFade(0f);
			}

			public void UpdateFade(float deltaTime)
			{
				if (!fading)
				{
					return;
				}

				fadeTime += deltaTime;
				float t = fadeLength > 0f ? Mathf.Clamp01(fadeTime / fadeLength) : 1f;
				Source.volume = Mathf.Lerp(fadeFrom, fadeTo, t);
				if (t >= 1f)
				{
					fading = false;
					if (stopWhenFaded)
					{
						Source.Stop();

						// A source given to the audio master is left as it was, only stopped.
						if (!Owned)
						{
							Source.volume = Volume;
						}
					}
				}
			}

			// Lets go of the sound resource and of its loading.
			public void Release()
			{
				if (LoadRequest != null)
				{
					LoadRequest.Abort();
					LoadRequest = null;
				}

				if (Resource != null)
				{
					Resource.ReleaseReference(this);
					Resource = null;
				}
			}
		}
	}
}
