/*
 * Branching script action that plays a resource sound matched by ResourceFilterRules on a
 * caller-supplied AudioSource through the audio master. The boolean from PlayResourceSoundOnSource
 * is stored on the played output and selects the true or false branch. When no audio master is
 * found, the output is false and the false branch runs. The node finishes through the chosen
 * branch rather than SetAsDone, and it mirrors the tag-based #1 variant except for the selection
 * input.
 */
using CalmScript;
using ResourceManager.Rules;
using UnityEngine;

namespace Audio.ScriptingNodes
{
	[ScriptNode( "Actions/Audio/AudioMaster Play Resource Sound On Source #2", "Play resource sound on a specific AudioSource on Audio Master's mixer using filtering rules." )]
	sealed class AudioMasterCallPlayResourceSoundOnSource1 : BranchScriptAction 
	{
		[ScriptPort( "rules", "The resource filtering rules to find a sound by." )]
		private InputPort<ResourceFilterRules> rules = new InputPort<ResourceFilterRules>();
		[ScriptPort( "source", "The AudioSource to play the clip on." )]
		private InputPort<AudioSource> source = new InputPort<AudioSource>();
		[ScriptPort( "channel", "The channel in mixer to use." )]
		private InputPort<string> channel = new InputPort<string>();
		[ScriptPort( "playMode", "How the new sound should behave if something is already playing on the given AudioSource." )]
		private InputPort<AudioMaster.AudioSourcePlayMode> playMode = new InputPort<AudioMaster.AudioSourcePlayMode>();

		[ScriptPort( "played", "Whether the given clip was played or not." )]
		private OutputPort<bool> played = new OutputPort<bool>();
		
		protected override void OnExecuted()
		{
			// get the audio master
			AudioMaster audioMaster = AudioMaster.GetAudioMaster();
			
			// read inputs
			ResourceFilterRules rules = this.rules.GetValue();
			AudioSource source = this.source.GetValue();
			string channel = this.channel.GetValue();
			AudioMaster.AudioSourcePlayMode playMode = this.playMode.GetValue();

			if ( audioMaster != null )
			{
				// make the call
				bool played = audioMaster.PlayResourceSoundOnSource( rules, source, channel, playMode );

				// set any return values
				this.played.Value = played;

				if ( played == true )
				{
					ExecuteOnTrue();
				}
				else
				{
					ExecuteOnFalse();
				}
			}
			else
			{
				// set any return values
				this.played.Value = false;
				// A missing audio master ends on the same false branch as a refused play, so the
				// graph cannot tell the two cases apart.
				ExecuteOnFalse();
			}
		}
	}
}
