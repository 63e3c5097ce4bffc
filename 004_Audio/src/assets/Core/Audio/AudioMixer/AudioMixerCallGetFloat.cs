/*
 * Branching script action wrapping Unity's AudioMixer.GetFloat. It writes the parameter's value to
 * the value output, then takes the true branch when the parameter exists and the false branch
 * otherwise. A null mixer writes 0 and takes the false branch.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.Audio;

namespace Audio.ScriptingNodes
{
	[ScriptNode( "Actions/Unity/Assets/AudioMixer/AudioMixer Get Float", "Returns the value of the exposed parameter specified. If the parameter doesn't exist the function returns false. Prior to calling SetFloat and after ClearFloat has been called on this parameter the value returned will be that of the current snapshot or snapshot transition.",
					UnityDocsFunction = "Audio.AudioMixer.GetFloat" )]
	sealed class AudioMixerCallGetFloat : BranchScriptAction 
	{
		[ScriptPort( "audioMixer", "The Audio Mixer." )]
		private InputPort<AudioMixer> audioMixer = new InputPort<AudioMixer>();
		[ScriptPort( "name", "Name of exposed parameter." )]
		private InputPort<string> name = new InputPort<string>();

		[ScriptPort( "value", "Return value of exposed parameter." )]
		private OutputPort<float> value = new OutputPort<float>();
		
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
				float val;
				bool returnValue = am.GetFloat( n, out val );

				// The out value is written before the branch check, so on a failed lookup the
				// output gets whatever GetFloat left in it rather than a chosen default.
				value.Value = val;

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
				value.Value = 0.0f;

				ExecuteOnFalse();
			}
		}
	}
}
