/*
 * Script action that calls StopMoving on the given spline follower, if one is supplied, and
 * finishes in the same execution, so a null follower is simply a no-op.
 */
using CalmScript;
using Movement.Components;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	[ScriptNode("Actions/Movement/Follower/Follower Stop Moving", "Makes a spline follower stop moving.")]
	public class FollowerStopMoving : ScriptAction
	{
		[ScriptPort("follower", "The spline follower.")]
		private InputPort<SplineFollower> follower = new InputPort<SplineFollower>();

		//////////////////////////////////////////////////////////////////////////

		protected override void OnExecuted()
		{
			SplineFollower splineVal = follower.GetValue();
			if (splineVal != null)
			{
				splineVal.StopMoving();
			}
			SetAsDone();
		}
	}
}
