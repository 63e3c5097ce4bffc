/*
 * Script node that reads an AudioMixer from its input port, publishes the mixer's
 * outputAudioMixerGroup on its output port, and then marks itself done.
 */
using UnityEngine;
using UnityEngine.Audio;
using CalmScript;

namespace Audio.ScriptingNodes
{
	[ScriptNode("Actions/Unity/Assets/AudioMixer/Get/Get AudioMixer OutputAudioMixerGroup", "Gets the output audio mixer group from an Audio Mixer.", UnityDocsFunction="Audio.AudioMixer-outputAudioMixerGroup")]
	internal sealed class AudioMixerGetOutputAudioMixerGroup : ScriptAction
	{
		protected override void OnExecuted()
		{
			AudioMixer audioMixerCopy = audioMixer.GetValue();

			// A null mixer writes null to the port, so the output is assigned on every run,
			// including when no mixer is connected.
			if (audioMixerCopy != null)
			{
				result.Value = audioMixerCopy.outputAudioMixerGroup;
			}
			else
			{
				result.Value = null;
			}

			this.SetAsDone();
		}
		[ScriptPort("audioMixer", "The Audio Mixer.")]
		private InputPort<AudioMixer> audioMixer = new InputPort<AudioMixer>();
		[ScriptPort("outputAudioMixerGroup", "The resulting output audio mixer group from the Audio Mixer.")]
		private OutputPort<AudioMixerGroup> result = new OutputPort<AudioMixerGroup>();
	}
}
