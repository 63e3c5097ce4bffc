/*
 * Wraps AudioMixer.SetFloat as a branching script node. It reads the mixer, parameter name and
 * value from its input ports, then continues through the true branch only when a mixer is present
 * and SetFloat reports success, and through the false branch otherwise.
 */
using UnityEngine;
using UnityEngine.Audio;
using CalmScript;

namespace Audio.ScriptingNodes
{
	[ScriptNode("Actions/Unity/Assets/AudioMixer/AudioMixer Set Float", "Sets the value of the exposed parameter specified. When a parameter is exposed, it is not controlled by mixer snapshots and can therefore only be changed via this function. Returns false if the exposed parameter was not found or snapshots are currently being edited.", UnityDocsFunction="Audio.AudioMixer.SetFloat")]
	internal sealed class AudioMixerCallSetFloat : BranchScriptAction
	{
		protected override void OnExecuted()
		{
			AudioMixer audioMixerCopy = audioMixer.GetValue();
			string nameCopy = name.GetValue();
			float valueCopy = value.GetValue();

			// A missing mixer takes the false branch just like a failed set, so the following
			// nodes cannot tell the two cases apart.
			if (audioMixerCopy != null)
			{
				bool setFloatResult = audioMixerCopy.SetFloat(nameCopy, valueCopy);
				if (setFloatResult)
				{
					this.ExecuteOnTrue();
				}
				else
				{
					this.ExecuteOnFalse();
				}
			}
			else
			{
				this.ExecuteOnFalse();
			}
		}
		[ScriptPort("audioMixer", "The Audio Mixer.")]
		private InputPort<AudioMixer> audioMixer = new InputPort<AudioMixer>();
		[ScriptPort("name", "Name of exposed parameter.")]
		private InputPort<string> name = new InputPort<string>();
		[ScriptPort("value", "New value of exposed parameter.")]
		private InputPort<float> value = new InputPort<float>();
	}
}
