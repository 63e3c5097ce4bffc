/*
 * Script node that reads an AudioMixer from its input port, writes its updateMode to the output
 * port and marks itself done.
 */
using UnityEngine;
using UnityEngine.Audio;
using CalmScript;

namespace Audio.ScriptingNodes
{
	[ScriptNode("Actions/Unity/Assets/AudioMixer/Get/Get AudioMixer UpdateMode", "Gets the update mode from an Audio Mixer.", UnityDocsFunction="Audio.AudioMixer-updateMode")]
	internal sealed class AudioMixerGetUpdateMode : ScriptAction
	{
		protected override void OnExecuted()
		{
			AudioMixer audioMixerCopy = audioMixer.GetValue();

			if (audioMixerCopy != null)
			{
				result.Value = audioMixerCopy.updateMode;
			}
			else
			{
				// Without a mixer the output falls back to Normal, which cannot be told apart from
				// a mixer that is actually set to Normal.
				result.Value = AudioMixerUpdateMode.Normal;
			}

			this.SetAsDone();
		}
		[ScriptPort("audioMixer", "The Audio Mixer.")]
		private InputPort<AudioMixer> audioMixer = new InputPort<AudioMixer>();
		[ScriptPort("updateMode", "The resulting update mode from the Audio Mixer.")]
		private OutputPort<AudioMixerUpdateMode> result = new OutputPort<AudioMixerUpdateMode>();
	}
}
