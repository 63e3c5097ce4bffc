/*
 * Script action that pauses or resumes the scene's music player with a fade length. OnInit looks
 * up the MusicPlayer once, in the true stage, and caches it. OnExecuted then uses that cached
 * reference, so a player created after initialisation is not found.
 */
using CalmScript;
using UnityEngine;

namespace Audio.ScriptingNodes
{
	[ScriptNode( "Actions/Audio/Music Player Set Pause", "Set paused state of music player." )]
	sealed class MusicPlayerSetPause : ScriptAction 
	{
		[ScriptPort( "pauseState", "Boolean indicating if music player should be paused or not." )]
		private InputPort<bool> pauseStatePort = new InputPort<bool>();
		[ScriptPort( "pauseFadeLength", "Pause volume fade length in seconds." )]
		private InputPort<float> pauseFadeLengthPort = new InputPort<float>();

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
			// With no cached player the node logs an error and completes early, so SetPause is
			// never called on null.
			if (this.musicPlayer == null)
			{
				this.LogError("No music player in scene.");
				SetAsDone();
				return;
			}

			bool pause = this.pauseStatePort.GetValue();
			float fadeTime = this.pauseFadeLengthPort.GetValue();

			this.musicPlayer.SetPause(pause, fadeTime);

			SetAsDone();
		}
	}
}
