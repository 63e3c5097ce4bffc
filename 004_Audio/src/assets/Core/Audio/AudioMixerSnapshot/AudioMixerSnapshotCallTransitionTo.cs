/*
 * Script action wrapping Unity's AudioMixerSnapshot.TransitionTo. It starts an interpolated move
 * toward this snapshot over the given seconds, then completes at once without waiting for the
 * transition to finish.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.Audio;

namespace Audio.ScriptingNodes
{
	[ScriptNode( "Actions/Unity/Objects/AudioMixerSnapshot/AudioMixerSnapshot Transition To", "Performs an interpolated transition towards this snapshot over the time interval specified.",
					UnityDocsFunction = "Audio.AudioMixerSnapshot.TransitionTo" )]
	sealed class AudioMixerSnapshotCallTransitionTo : ScriptAction 
	{
		[ScriptPort( "audioMixerSnapshot", "The Audio Mixer Snapshot." )]
		private InputPort<AudioMixerSnapshot> audioMixerSnapshot = new InputPort<AudioMixerSnapshot>();
		[ScriptPort( "timeToReach", "Relative time after which this snapshot should be reached from any current state." )]
		private InputPort<float> timeToReach = new InputPort<float>();

		protected override void OnExecuted()
		{
			AudioMixerSnapshot amss;
			float ttr;

			// read inputs
			amss = this.audioMixerSnapshot.GetValue();
			ttr = this.timeToReach.GetValue();

			// A null snapshot is skipped silently; the node still completes and logs nothing.
			if ( amss != null )
			{
				// execute call
				amss.TransitionTo( ttr );
			}

			SetAsDone();
		}
	}
}
