/*
 * Branching script action wrapping Unity's AudioMixer.ClearFloat. The call's result picks the true
 * or false branch, and a null mixer goes straight to the false branch without calling anything.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.Audio;

namespace Audio.ScriptingNodes
{
	[ScriptNode( "Actions/Unity/Assets/AudioMixer/AudioMixer Clear Float", "Resets an exposed parameter to its initial value. Returns false if the parameter was not found or could not be set.",
					UnityDocsFunction = "Audio.AudioMixer.ClearFloat" )]
	sealed class AudioMixerCallClearFloat : BranchScriptAction 
	{
		[ScriptPort( "audioMixer", "The Audio Mixer." )]
		private InputPort<AudioMixer> audioMixer = new InputPort<AudioMixer>();
		[ScriptPort( "name", "Exposed parameter." )]
		private InputPort<string> name = new InputPort<string>();
		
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
				bool returnValue = am.ClearFloat( n );

				// ClearFloat returns false when the parameter is not exposed on the mixer, so the
				// false branch covers both a missing parameter and a missing mixer.
				if ( returnValue == true )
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
				ExecuteOnFalse();
			}
		}
	}
}
