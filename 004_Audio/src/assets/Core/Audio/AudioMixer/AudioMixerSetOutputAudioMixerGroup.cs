/*
 * Script node that assigns the group from its second input port as the output group of the mixer
 * from its first port, then marks itself done.
 */
using UnityEngine.Audio;
using CalmScript;

namespace Audio.ScriptingNodes
{
	[ScriptNode("Actions/Unity/Assets/AudioMixer/Set/Set AudioMixer OutputAudioMixerGroup", "Sets the output audio mixer group on an Audio Mixer.", UnityDocsFunction="Audio.AudioMixer-outputAudioMixerGroup")]
	internal sealed class AudioMixerSetOutputAudioMixerGroup : ScriptAction
	{
		protected override void OnExecuted()
		{
			AudioMixer audioMixerCopy = audioMixer.GetValue();

			// The group port is read only when a mixer is present. A null mixer makes the node do
			// nothing except complete.
			if (audioMixerCopy != null)
			{
				audioMixerCopy.outputAudioMixerGroup = outputAudioMixerGroup.GetValue();
			}

			this.SetAsDone();
		}
		[ScriptPort("audioMixer", "The Audio Mixer.")]
		private InputPort<AudioMixer> audioMixer = new InputPort<AudioMixer>();
		[ScriptPort("outputAudioMixerGroup", "The output audio mixer group value to set for the Audio Mixer.")]
		private InputPort<AudioMixerGroup> outputAudioMixerGroup = new InputPort<AudioMixerGroup>();
	}
}
