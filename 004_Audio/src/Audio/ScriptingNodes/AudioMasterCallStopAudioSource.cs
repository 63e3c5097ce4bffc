/*
 * Script action that stops a given AudioSource through the audio master, using the fade time from
 * its port, and completes whether or not an audio master exists.
 */
using CalmScript;
using UnityEngine;

namespace Audio.ScriptingNodes
{
	[ScriptNode( "Actions/Audio/AudioMaster Stop Audio Source", "Stop audio from playing with optional fade out.", OldClassFullName = "Audio.ScriptingNodes.AudioMasterCallStopAudio" )]
	sealed class AudioMasterCallStopAudioSource : ScriptAction 
	{
		[ScriptPort( "audioSource", "The audio source to stop." )]
		private InputPort<AudioSource> audioSource = new InputPort<AudioSource>();
		[AllowOnlyPositive]
		[ScriptPort( "fade", "Time for fading out in seconds.  (default no fade, 0.0)" )]
		private InputPort<float> fade = new InputPort<float>( 0.0f );

		protected override void OnExecuted()
		{
			// get the audio master
			AudioMaster audioMaster = AudioMaster.GetAudioMaster();

			// read inputs
			AudioSource audioSource = this.audioSource.GetValue();
			float fade = this.fade.GetValue();

			if ( audioMaster != null )
			{
				// make the call
				audioMaster.StopAudioSource( audioSource, fade );
			}

			SetAsDone();
		}
	}
}
