/*
 * Branching script action that plays a clip on a caller-supplied AudioSource through the audio
 * master. The boolean from PlayAudioClipOnSource is written to the played output and also picks
 * the true or false branch. A missing audio master counts as not played. The node ends by taking a
 * branch instead of calling SetAsDone.
 */
using CalmScript;
using UnityEngine;

namespace Audio.ScriptingNodes
{
	[ScriptNode( "Actions/Audio/AudioMaster Play Audio Clip On Source", "Play audio clip on a specific AudioSource on Audio Master's mixer." )]
	sealed class AudioMasterCallPlayAudioClipOnSource : BranchScriptAction 
	{
		[ScriptPort( "clip", "The AudioClip to play." )]
		private InputPort<AudioClip> clip = new InputPort<AudioClip>();
		[ScriptPort( "source", "The AudioSource to play the clip on." )]
		private InputPort<AudioSource> source = new InputPort<AudioSource>();
		[ScriptPort( "channel", "The channel in mixer to use." )]
		private InputPort<string> channel = new InputPort<string>();
		/// <summary>
		/// This AudioMaster enum tells PlayAudioClipOnSource how to treat a sound already on the
		/// source; the port has no explicit default.
		/// </summary>
		[ScriptPort( "playMode", "How the new sound should behave if something is already playing on the given AudioSource." )]
		private InputPort<AudioMaster.AudioSourcePlayMode> playMode = new InputPort<AudioMaster.AudioSourcePlayMode>();

		[ScriptPort( "played", "Whether the given clip was played or not." )]
		private OutputPort<bool> played = new OutputPort<bool>();
		
		protected override void OnExecuted()
		{
			// get the audio master
			AudioMaster audioMaster = AudioMaster.GetAudioMaster();
			
			// read inputs
			AudioClip clip = this.clip.GetValue();
			AudioSource source = this.source.GetValue();
			string channel = this.channel.GetValue();
			AudioMaster.AudioSourcePlayMode playMode = this.playMode.GetValue();

			if ( audioMaster != null )
			{
				// make the call
				bool played = audioMaster.PlayAudioClipOnSource( clip, source, channel, playMode );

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
				// Without an audio master the false branch runs, the same path as a clip that did
				// not play.
				ExecuteOnFalse();
			}
		}
	}
}
