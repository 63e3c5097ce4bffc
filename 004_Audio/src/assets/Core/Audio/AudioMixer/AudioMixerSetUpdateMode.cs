/*
 * Script node that sets a mixer's updateMode from its second input port and then marks itself
 * done.
 */
using UnityEngine.Audio;
using CalmScript;

namespace Audio.ScriptingNodes
{
	[ScriptNode("Actions/Unity/Assets/AudioMixer/Set/Set AudioMixer UpdateMode", "Sets the update mode on an Audio Mixer.", UnityDocsFunction="Audio.AudioMixer-updateMode")]
	internal sealed class AudioMixerSetUpdateMode : ScriptAction
	{
		protected override void OnExecuted()
		{
			AudioMixer audioMixerCopy = audioMixer.GetValue();

			// With no mixer the update-mode port is never read and nothing changes, but the node
			// still marks itself done.
			if (audioMixerCopy != null)
			{
				audioMixerCopy.updateMode = updateMode.GetValue();
			}

			this.SetAsDone();
		}
		[ScriptPort("audioMixer", "The Audio Mixer.")]
		private InputPort<AudioMixer> audioMixer = new InputPort<AudioMixer>();
		[ScriptPort("updateMode", "The update mode value to set for the Audio Mixer.")]
		private InputPort<AudioMixerUpdateMode> updateMode = new InputPort<AudioMixerUpdateMode>();
	}
}
