/*
 * Script action that writes its volume port to the cached scene MusicPlayer's MusicVolume
 * property, logging an error instead when OnInit found no player; it completes either way.
 */
using CalmScript;
using UnityEngine;

namespace Audio.ScriptingNodes
{
	[ScriptNode( "Actions/Audio/Music Player Set Volume", "Change music volume." )]
	sealed class MusicPlayerSetVolume : ScriptAction 
	{
		[ScriptPort( "Volume", "Volume of music, between (0.0-1.0)." )]
        private InputPort<float> masterVolumePort = new InputPort<float>( 0.0f );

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

			// The port is read through an explicit float cast instead of GetValue.
			musicPlayer.MusicVolume = (float)this.masterVolumePort;
			SetAsDone();
		}
	}
}
