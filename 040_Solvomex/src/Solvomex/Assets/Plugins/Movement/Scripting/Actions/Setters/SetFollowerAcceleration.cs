/*
 * Script action that writes the acceleration input into a spline follower's Acceleration and
 * finishes in the same execution.
 */
using CalmScript;
using Movement.Components;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	[ScriptNode("Actions/Movement/Follower/Set/Set Follower Acceleration", "Sets the acceleration of a spline follower.")]
	public class SetFollowerAcceleration : ScriptAction
	{
		[ScriptPort("follower", "The spline follower.")]
		private InputPort<SplineFollower> follower = new InputPort<SplineFollower>();

		[AllowOnlyPositive]
		[ScriptPort("acceleration", "The acceleration of the spline follower.")]
		private InputPort<float> acceleration = new InputPort<float>(1f);

		//////////////////////////////////////////////////////////////////////////

		protected override void OnExecuted()
		{
			SplineFollower followerVal = follower.GetValue();
			float accelVal = acceleration.GetValue();

			// A null follower skips the write; the action still completes, so the graph moves on
			// either way.
			if (followerVal != null)
			{
				followerVal.Acceleration = accelVal;
			}
			SetAsDone();
		}
	}
}
