/*
 * Branching script action that plays a tag-selected resource sound on a specific AudioSource
 * through the audio master. PlayResourceSoundOnSource reports whether anything played. That result
 * is written to the played output and picks the true or false branch, and a missing audio master
 * is treated as not played. The branch call is how the node finishes, so SetAsDone is not used.
 */
using CalmScript;
using UnityEngine;

namespace Audio.ScriptingNodes
{
	[ScriptNode( "Actions/Audio/AudioMaster Play Resource Sound On Source #1", "Play resource sound on a specific AudioSource on Audio Master's mixer using resource tags." )]
	sealed class AudioMasterCallPlayResourceSoundOnSource0 : BranchScriptAction 
	{
		[ScriptPort( "tags", "The resource tags to find a sound by." )]
		private ArrayInputPort<string> tags = new ArrayInputPort<string>();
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
			string[] tags = this.tags.GetValue();
			AudioSource source = this.source.GetValue();
			string channel = this.channel.GetValue();
			// The play mode decides what happens when the given source is already playing; its
			// value is passed unchanged to the audio master.
			AudioMaster.AudioSourcePlayMode playMode = this.playMode.GetValue();

			if ( audioMaster != null )
			{
				// make the call
				bool played = audioMaster.PlayResourceSoundOnSource( tags, source, channel, playMode );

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
				ExecuteOnFalse();
			}
		}
	}
}
