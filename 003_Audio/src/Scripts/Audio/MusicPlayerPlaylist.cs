namespace Audio
{
	using System;
	using UnityEngine;

	/// <summary>
	/// Scriptable object of music player playlist.
	/// </summary>
	[Serializable]
	[CreateAssetMenu(fileName = "New MusicPlayerPlaylist", menuName = "Music Player Playlist", order = 221)]
	public class MusicPlayerPlaylist : ScriptableObject
	{
		[Tooltip("Array of audio clips in this playlist.")]
		[SerializeField]
		private MusicPlayerClip[] playlistClips;

		/// <summary>
		/// Gets the length of the playlist.
		/// </summary>
		/// <value>The playlist length.</value>
		public int Length { get { if (playlistClips == null) { return 0; } return playlistClips.Length; } }

		/// <summary>
		/// Gets the music player clips in this playlist.
		/// </summary>
		/// <value>The music player clips.</value>
		public MusicPlayerClip[] Clips { get { return playlistClips; } }
	}
}
