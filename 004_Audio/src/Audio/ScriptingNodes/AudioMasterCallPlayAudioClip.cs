/*
 * Script action that plays a clip through the audio master. It reads all five inputs, forwards
 * them in one PlayAudioClip call, puts the returned AudioSource on the output port and completes.
 */
using CalmScript;
using UnityEngine;

namespace Audio.ScriptingNodes
{
	[ScriptNode( "Actions/Audio/AudioMaster Play Audio Clip", "Play audio clip on Audio Master's mixer.", OldClassFullName = "Audio.ScriptingNodes.AudioMasterCallPlayAudio" )]
	sealed class AudioMasterCallPlayAudioClip : ScriptAction 
	{
		[ScriptPort( "clip", "The clip to play." )]
		private InputPort<AudioClip> clip = new InputPort<AudioClip>();
		[ScriptPort( "channel", "The channel in mixer to use." )]
		private InputPort<string> channel = new InputPort<string>(); 
		[ScriptPort( "looping", "Should the audio clip loop? (default false)" )]
		private InputPort<bool> looping = new InputPort<bool>( false );
		[AllowOnlyPositive]
		[ScriptPort( "fade", "Fade in the audio over time (default no fade, 0.0)." )]
		private InputPort<float> fade = new InputPort<float>( 0.0f );
		/// <summary>
		/// When true, the audio master is asked to skip the clip if it is already playing; what
		/// then lands on the output is decided by PlayAudioClip.
		/// </summary>
		[ScriptPort( "playExclusively", "If the clip should skip playing if it's already playing (default false)." )]
		private InputPort<bool> playExclusively = new InputPort<bool>( false );

		[ScriptPort( "audioSource", "The audioSource responsible for playing this audio." )]
		private OutputPort<AudioSource> audioSource = new OutputPort<AudioSource>();

		protected override void OnExecuted()
		{
			// get the audio master
			AudioMaster audioMaster = AudioMaster.GetAudioMaster();

			// read inputs
			AudioClip clip = this.clip.GetValue();
			string channel = this.channel.GetValue();
			bool looping = this.looping.GetValue();
			float fade = this.fade.GetValue();
			bool playExclusively = this.playExclusively.GetValue();

			// The output is written on both branches, so downstream nodes read null rather than an
			// unassigned value when no audio master exists.
			if ( audioMaster != null )
			{
				// make the call
				AudioSource audioSource = audioMaster.PlayAudioClip( clip, channel, looping, fade, playExclusively );

				// set any return values
				this.audioSource.Value = audioSource;
			}
			else
			{
				// set any return values
				this.audioSource.Value = null;
			}
			
			// Runs on both paths, so the node completes whether or not an audio master was found.
			SetAsDone();
		}
	}
}
