/*
 * Script action that switches the scene's music player to the playlist from its port, cross-fading
 * over the given number of seconds. The MusicPlayer is found once during the true init stage and
 * cached. Each execution either forwards both inputs to SetPlaylist or, if no player was found,
 * logs an error; both paths complete.
 */
using CalmScript;
using UnityEngine;

namespace Audio.ScriptingNodes
{
	[ScriptNode( "Actions/Audio/Music Player Set Playlist", "Set the current music player playlist." )]
	sealed class MusicPlayerSetPlaylist : ScriptAction 
	{
		[ScriptPort( "playlist", "Playlist which should be activated." )]
		private InputPort<MusicPlayerPlaylist> playlistPort = new InputPort<MusicPlayerPlaylist>();
		[ScriptPort( "crossFade", "Cross fade time in seconds." )]
		private InputPort<float> crossFadePort = new InputPort<float>();

		private MusicPlayer musicPlayer;

		protected override void OnInit(bool stage)
		{
			base.OnInit(stage);
			if (stage)
			{
				this.musicPlayer = GameObject.FindObjectOfType<MusicPlayer>();
			}
		}

		protected override void OnExecuted()
		{
			if (this.musicPlayer == null)
			{
				this.LogError("No music player in scene.");
				SetAsDone();
				return;
			}

			MusicPlayerPlaylist playlist = this.playlistPort.GetValue();
			float crossFadeSeconds = this.crossFadePort.GetValue();

			this.musicPlayer.SetPlaylist(playlist, crossFadeSeconds);

			SetAsDone();
		}
	}
}
