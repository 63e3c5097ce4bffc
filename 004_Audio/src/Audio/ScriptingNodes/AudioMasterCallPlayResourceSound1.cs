/*
 * Script action that plays a resource sound chosen by ResourceFilterRules through the audio
 * master. It forwards the rules with the channel, loop, fade and exclusivity inputs in one
 * PlayResourceSound call, using the overload that takes filter rules. The returned AudioSource
 * goes to the output, or null when there is no audio master, and the node completes either way.
 * Apart from the selection input it matches the tag-based #1 variant.
 */
using CalmScript;
using ResourceManager.Rules;
using UnityEngine;

namespace Audio.ScriptingNodes
{
	[ScriptNode( "Actions/Audio/AudioMaster Play Resource Sound #2", "Play resource sound on Audio Master's mixer using filtering rules." )]
	sealed class AudioMasterCallPlayResourceSound1 : ScriptAction 
	{
		[ScriptPort( "rules", "The resource filtering rules to find a sound by." )]
		private InputPort<ResourceFilterRules> rules = new InputPort<ResourceFilterRules>();
		[ScriptPort( "channel", "The channel in mixer to use." )]
		private InputPort<string> channel = new InputPort<string>();
		[ScriptPort( "looping", "Should the audio clip loop? (default false)" )]
		private InputPort<bool> looping = new InputPort<bool>( false );
		[AllowOnlyPositive]
		[ScriptPort( "fade", "Fade in the audio over time (default no fade, 0.0)." )]
		private InputPort<float> fade = new InputPort<float>( 0.0f );
		[ScriptPort( "playExclusively", "If a resource sound matching the rules should skip playing if one is already playing (default false)." )]
		private InputPort<bool> playExclusively = new InputPort<bool>( false );

		[ScriptPort( "audioSource", "The audioSource responsible for playing this audio." )]
		private OutputPort<AudioSource> audioSource = new OutputPort<AudioSource>();
		
		protected override void OnExecuted()
		{
			// get the audio master
			AudioMaster audioMaster = AudioMaster.GetAudioMaster();

			// read inputs
			ResourceFilterRules rules = this.rules.GetValue();
			string channel = this.channel.GetValue();
			bool looping = this.looping.GetValue();
			float fade = this.fade.GetValue();
			bool playExclusively = this.playExclusively.GetValue();

			if ( audioMaster != null )
			{
				// make the call
				this.audioSource.Value = audioMaster.PlayResourceSound( rules, channel, looping, fade, playExclusively );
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
