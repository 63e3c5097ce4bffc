/*
 * Script action that outputs the AudioMixer a given AudioMixerSnapshot belongs to, read from
 * Unity's audioMixer property, and completes.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.Audio;

namespace Audio.ScriptingNodes
{
	[ScriptNode( "Actions/Unity/Objects/AudioMixerSnapshot/Get/Get AudioMixerSnapshot AudioMixer", "Gets the audio mixer from an Audio Mixer Snapshot.",
					UnityDocsFunction = "Audio.AudioMixerSnapshot-audioMixer" )]
	sealed class AudioMixerSnapshotGetAudioMixer : ScriptAction 
	{
		[ScriptPort( "audioMixerSnapshot", "The Audio Mixer Snapshot." )]
		private InputPort<AudioMixerSnapshot> audioMixerSnapshot = new InputPort<AudioMixerSnapshot>();

		[ScriptPort( "audioMixer", "The resulting audio mixer from the Audio Mixer Snapshot." )]
		private OutputPort<AudioMixer> result = new OutputPort<AudioMixer>();
		
		protected override void OnExecuted()
		{
			AudioMixerSnapshot amss;

			// read inputs
			amss = this.audioMixerSnapshot.GetValue();

			// A null snapshot writes null to the result instead of reading its property, so the
			// output is set on every path and the node always completes.
			if ( amss != null )
			{
				// execute call
				result.Value = amss.audioMixer;
			}
			else
			{
				result.Value = null;
			}

			SetAsDone();
		}
	}
}
