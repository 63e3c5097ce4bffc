/*
 * Script action that copies a spline follower's SplineTime, its position along the spline, to its
 * output port and finishes immediately.
 */
using CalmScript;
using Movement.Components;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	[ScriptNode("Actions/Movement/Follower/Get/Get Follower Time", "Gets the time of a spline follower.")]
	public sealed class GetFollowerTime : ScriptAction
	{
		[ScriptPort("follower", "The spline follower.")]
		private InputPort<SplineFollower> follower = new InputPort<SplineFollower>();

		[ScriptPort("time", "The time of the spline follower.")]
		private OutputPort<float> time = new OutputPort<float>();

		//////////////////////////////////////////////////////////////////////////

		protected override void OnExecuted()
		{
			var fol = follower.GetValue();
			if(fol != null)
			{
				time.Value = fol.SplineTime;
			}
			else
			{
				// With no follower the output is reset to 0, the same value as a follower at the
				// start of its spline.
				time.Value = 0f;
			}
			SetAsDone();
		}
	}
}
