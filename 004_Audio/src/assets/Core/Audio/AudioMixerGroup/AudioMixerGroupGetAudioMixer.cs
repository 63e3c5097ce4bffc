/*
 * Script action that reads the AudioMixer owning a given AudioMixerGroup through Unity's
 * audioMixer property. It writes that mixer to the result port, or null for a null group, and
 * completes.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.Audio;

namespace Audio.ScriptingNodes
{
	[ScriptNode( "Actions/Unity/Objects/AudioMixerGroup/Get/Get AudioMixerGroup AudioMixer", "Gets the audio mixer from an Audio Mixer Group.",
					UnityDocsFunction = "Audio.AudioMixerGroup-audioMixer" )]
	sealed class AudioMixerGroupGetAudioMixer : ScriptAction 
	{
		[ScriptPort( "audioMixerGroup", "The Audio Mixer Group." )]
		private InputPort<AudioMixerGroup> audioMixerGroup = new InputPort<AudioMixerGroup>();

		[ScriptPort( "audioMixer", "The resulting audio mixer from the Audio Mixer Group." )]
		private OutputPort<AudioMixer> result = new OutputPort<AudioMixer>();
		
		protected override void OnExecuted()
		{
			AudioMixerGroup amg;

			// read inputs
			amg = this.audioMixerGroup.GetValue();

			// The null check avoids reading audioMixer from a missing group; the output is still
			// written on that path.
			if ( amg != null )
			{
				// execute call
				result.Value = amg.audioMixer;
			}
			else
			{
				result.Value = null;
			}

			SetAsDone();
		}
	}
}
