/*
 * Base for the weather effects. Subclasses put Play and Stop into action and track their state
 * through IsPlaying. Awake finds an AudioSource among the children, and the audio helpers do
 * nothing when no source was found or when it is already playing or stopped as asked.
 */
namespace CurlysWeather
{
	using UnityEngine;

	public abstract class Effect : MonoBehaviour, IEffect
	{
		protected bool IsPlaying
		{
			get
			{
				return isPlaying;
			}

			set
			{
				isPlaying = value;
			}
		}

		private AudioSource audioSource;
		private bool isPlaying;

		public abstract void Play();
		public abstract void Stop();

		protected void PlayAudio(ulong delay = 0)
		{
			if(audioSource && !audioSource.isPlaying)
			{
				audioSource.Play();
				LogManager.LogWarning(audioSource.gameObject.name + " audio Play");
			}
		}

		protected void StopAudio()
		{
			if(audioSource && audioSource.isPlaying)
			{
				audioSource.Stop();
				LogManager.LogWarning(audioSource.gameObject.name + " audio Stop");
			}
		}

		protected virtual void Awake()
		{
			if(audioSource == null)
			{
				audioSource = GetComponentInChildren<AudioSource>();
			}
		}
	}
}
