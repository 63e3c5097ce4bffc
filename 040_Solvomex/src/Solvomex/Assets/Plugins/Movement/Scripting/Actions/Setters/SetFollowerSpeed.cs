/*
 * Script action that writes the speed input into a spline follower's Speed and finishes in the
 * same execution.
 */
using CalmScript;
using Movement.Components;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	[ScriptNode("Actions/Movement/Follower/Set/Set Follower Speed", "Sets the speed of a spline follower.")]
	public class SetFollowerSpeed : ScriptAction
	{
		[ScriptPort("follower", "The spline follower.")]
		private InputPort<SplineFollower> follower = new InputPort<SplineFollower>();

		[ScriptPort("speed", "The speed of the spline follower.")]
		private InputPort<float> speed = new InputPort<float>(1f);

		//////////////////////////////////////////////////////////////////////////

		protected override void OnExecuted()
		{
			SplineFollower followerVal = follower.GetValue();
			float speedVal = speed.GetValue();

			// A null follower skips the write; the action still completes, so the graph moves on
			// either way.
			if (followerVal != null)
			{
				followerVal.Speed = speedVal;
			}
			SetAsDone();
		}
	}
}
