/*
 * Wraps AudioMixer.TransitionToSnapshots as a script node. It reads a mixer, a snapshot array, a
 * weight array and a transition time from its ports, starts the transition when a mixer is given,
 * and then marks itself done.
 */
using UnityEngine.Audio;
using CalmScript;

namespace Audio.ScriptingNodes
{
	[ScriptNode("Actions/Unity/Assets/AudioMixer/AudioMixer Transition To Snapshots", "Transitions to a weighted mixture of the snapshots specified. This can be used for games that specify the game state as a continuum between states or for interpolating snapshots from a triangulated map location.", UnityDocsFunction="Audio.AudioMixer.TransitionToSnapshots")]
	internal sealed class AudioMixerCallTransitionToSnapshots : ScriptAction
	{
		protected override void OnExecuted()
		{
			AudioMixer audioMixerCopy = audioMixer.GetValue();
			AudioMixerSnapshot[] snapshotsCopy = snapshots.GetValue();
			float[] weightsCopy = weights.GetValue();
			float timeToReachCopy = timeToReach.GetValue();

			// Without a mixer the call is skipped and the node still finishes. The arrays are
			// passed on unchecked, so weight i only lines up with snapshot i if the caller
			// supplies arrays of equal length.
			if (audioMixerCopy != null)
			{
				audioMixerCopy.TransitionToSnapshots(snapshotsCopy, weightsCopy, timeToReachCopy);
			}

			this.SetAsDone();
		}
		[ScriptPort("audioMixer", "The Audio Mixer.")]
		private InputPort<AudioMixer> audioMixer = new InputPort<AudioMixer>();
		[ScriptPort("snapshots", "The set of snapshots to be mixed.")]
		private InputPort<AudioMixerSnapshot[]> snapshots = new InputPort<AudioMixerSnapshot[]>();
		[ScriptPort("weights", "The mix weights for the snapshots specified.")]
		private InputPort<float[]> weights = new InputPort<float[]>();
		[ScriptPort("timeToReach", "Relative time after which the mixture should be reached from any current state.")]
		private InputPort<float> timeToReach = new InputPort<float>();
	}
}
