namespace CurlysWeather
{
	using UnityEngine;

	/// <summary>
	/// An effect of particle systems (rain, snow, leaves...): its own and its children's. It starts stopped.
	/// </summary>
	public class ParticleEffect : Effect
	{
		private ParticleSystem[] particles;

		public override void Play()
		{
			// Repeat calls are ignored so the audio isn't restarted.
			if(IsPlaying)
			{
				return;
			}

			IsPlaying = true;

			foreach(var particle in particles)
			{
				particle.Play();
			}
			PlayAudio();
		}

		public override void Stop()
		{
			if(!IsPlaying)
			{
				return;
			}

			IsPlaying = false;

			foreach(var particle in particles)
			{
				particle.Stop();
			}
			StopAudio();
		}

		public override string ToString()
		{
			return "ParticleEffect " + name;
		}

		protected override void Awake()
		{
			base.Awake();
			// Systems under the object that are active at Awake; ones added later are not
			// controlled.
			particles = GetComponentsInChildren<ParticleSystem>();

			foreach(var particle in particles)
			{
				// Stopped so the effect starts stopped even when a system plays on awake.
				particle.Stop();
			}
		}
	}
}
