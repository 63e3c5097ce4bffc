/*
 * Script action wrapping Unity's AudioMixer.FindMatchingGroups. It reads a mixer and a sub-path,
 * searches the mixer's group paths for that sub-string, writes the matching groups to the result
 * port and completes. A null mixer yields a null result instead of an empty array, so downstream
 * nodes may receive either.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.Audio;

namespace Audio.ScriptingNodes
{
	[ScriptNode( "Actions/Unity/Assets/AudioMixer/AudioMixer Find Matching Groups", "Connected groups in the mixer form a path from the mixer's master group to the leaves. This path has the format \"Master GroupChild of Master GroupGrandchild of Master Group\", so to find the grandchild group in this example, a valid search string would be for instance \"grandchild\" which would return exactly one group while \"child\" or \"group/\" would return 2 different groups.",
					UnityDocsFunction = "Audio.AudioMixer.FindMatchingGroups" )]
	sealed class AudioMixerCallFindMatchingGroups : ScriptAction 
	{
		[ScriptPort( "audioMixer", "The Audio Mixer." )]
		private InputPort<AudioMixer> audioMixer = new InputPort<AudioMixer>();
		[AllowNull]
		[ScriptPort( "subPath", "Sub-string of the paths to be matched." )]
		private InputPort<string> subPath = new InputPort<string>();

		[ScriptPort( "result", "Groups in the mixer whose paths match the specified search path." )]
		private OutputPort<AudioMixerGroup[]> result = new OutputPort<AudioMixerGroup[]>();
		
		protected override void OnExecuted()
		{
			AudioMixer am;
			string sp;

			// read inputs
			am = this.audioMixer.GetValue();
			sp = this.subPath.GetValue();
			// The sub-path port allows null, so null is turned into an empty string before it
			// reaches FindMatchingGroups.
			sp = sp == null ? string.Empty : sp;

			if ( am != null )
			{
				// execute call
				AudioMixerGroup[] returnValue = am.FindMatchingGroups( sp );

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
