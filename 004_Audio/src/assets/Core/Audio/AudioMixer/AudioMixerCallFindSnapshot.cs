/*
 * Script action wrapping Unity's AudioMixer.FindSnapshot. It looks up a snapshot by exact name on
 * the given mixer, writes it to the result port and completes. A null mixer writes null, and
 * FindSnapshot itself returns null when no snapshot has that name, so both cases reach the output
 * the same way.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.Audio;

namespace Audio.ScriptingNodes
{
	[ScriptNode( "Actions/Unity/Assets/AudioMixer/AudioMixer Find Snapshot", "The name must be an exact match.",
					UnityDocsFunction = "Audio.AudioMixer.FindSnapshot" )]
	sealed class AudioMixerCallFindSnapshot : ScriptAction 
	{
		[ScriptPort( "audioMixer", "The Audio Mixer." )]
		private InputPort<AudioMixer> audioMixer = new InputPort<AudioMixer>();
		[ScriptPort( "name", "Name of snapshot object to be returned." )]
		private InputPort<string> name = new InputPort<string>();

		[ScriptPort( "result", "The snapshot identified by the name." )]
		private OutputPort<AudioMixerSnapshot> result = new OutputPort<AudioMixerSnapshot>();
		
		protected override void OnExecuted()
		{
			AudioMixer am;
			string n;

			// read inputs
			am = this.audioMixer.GetValue();
			n = this.name.GetValue();

			if ( am != null )
			{
				// execute call
				AudioMixerSnapshot returnValue = am.FindSnapshot( n );

				result.Value = returnValue;
			}
			else
			{
				result.Value = null;
			}

			SetAsDone();
		}
	}
}
