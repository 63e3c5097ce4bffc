/*
 * Script action that plays a sound chosen by resource tags through the audio master. It forwards
 * the tag array, channel, loop, fade and exclusivity inputs in a single PlayResourceSound call.
 * The returned AudioSource goes straight to the output port, or null when there is no audio
 * master, and the node completes on either path. It differs from the #2 variant only in selecting
 * the sound by tags instead of filter rules.
 */
using CalmScript;
using UnityEngine;

namespace Audio.ScriptingNodes
{
	[ScriptNode( "Actions/Audio/AudioMaster Play Resource Sound #1", "Play resource sound on Audio Master's mixer using resource tags." )]
	sealed class AudioMasterCallPlayResourceSound0 : ScriptAction 
	{
		[ScriptPort( "tags", "The resource tags to find a sound by." )]
		private ArrayInputPort<string> tags = new ArrayInputPort<string>();
		[ScriptPort( "channel", "The channel in mixer to use." )]
		private InputPort<string> channel = new InputPort<string>();
		[ScriptPort( "looping", "Should the audio clip loop? (default false)" )]
		private InputPort<bool> looping = new InputPort<bool>( false );
		[AllowOnlyPositive]
		[ScriptPort( "fade", "Fade in the audio over time (default no fade, 0.0)." )]
		private InputPort<float> fade = new InputPort<float>( 0.0f );
		[ScriptPort( "playExclusively", "If a resource sound matching the tags should skip playing if one is already playing (default false)." )]
		private InputPort<bool> playExclusively = new InputPort<bool>( false );

		[ScriptPort( "audioSource", "The audioSource responsible for playing this audio." )]
		private OutputPort<AudioSource> audioSource = new OutputPort<AudioSource>();

		protected override void OnExecuted()
		{
			// get the audio master
			AudioMaster audioMaster = AudioMaster.GetAudioMaster();

			// read inputs
			string[] tags = this.tags.GetValue();
			string channel = this.channel.GetValue();
			bool looping = this.looping.GetValue();
			float fade = this.fade.GetValue();
			bool playExclusively = this.playExclusively.GetValue();

			if ( audioMaster != null )
			{
				// make the call
				this.audioSource.Value = audioMaster.PlayResourceSound( tags, channel, looping, fade, playExclusively );
			}
			else
			{
				// set any return values
				this.audioSource.Value = null;
			}
			
			SetAsDone();
		}
	}
}
