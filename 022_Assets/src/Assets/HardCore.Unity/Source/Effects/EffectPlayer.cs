using UnityEngine;

namespace HardCore.ServiceCore
{
	/// <summary>
	/// Plays the particle systems under it each time it is enabled.
	/// </summary>
	public class EffectPlayer : MonoBehaviour
	{
		private void OnEnable()
		{
			foreach ( ParticleSystem particles in this.GetComponentsInChildren<ParticleSystem>() )
			{
				particles.Play();
			}
		}
	}
}
