namespace Audio
{
	using System;
	using UnityEngine;

	/// <summary>
	/// Audio clip with extra information for music player.
	/// </summary>
	[Serializable]
	public class MusicPlayerClip
	{
		[Tooltip("The audio clip.")]
		[SerializeField]
		private AudioClip clip;

		[Tooltip("The audio clip volume.")]
		[SerializeField]
		private float volumeModifier = 1f;

		/// <summary>
		/// Create an instance of music player clip.
		/// </summary>
		public MusicPlayerClip()
		{
			clip = null;
			volumeModifier = 1f;
		}

		/// <summary>
		/// Gets or sets the audio clip.
		/// </summary>
		/// <value>The audio clip object.</value>
		public AudioClip Clip { get { return clip; } set { clip = value; } }

		/// <summary>
		/// Gets or sets the volume modifier.
		/// </summary>
		/// <value>The volume modifier with range 0f - 1f.</value>
		public float VolumeModifier { get { return volumeModifier; } set { volumeModifier = value; } }
	}
}
