/*
 * Script action that writes the rotTime input into a spline follower's RotationTime and finishes
 * in the same execution.
 */
using CalmScript;
using Movement.Components;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	[ScriptNode("Actions/Movement/Follower/Set/Set Follower RotTime", "Sets the rotation time of a spline follower.")]
	public class SetFollowerRotTime : ScriptAction
	{
		[ScriptPort("follower", "The spline follower.")]
		private InputPort<SplineFollower> follower = new InputPort<SplineFollower>();

		[AllowOnlyPositive]
		[ScriptPort("rotTime", "The rotation time of the spline follower.")]
		private InputPort<float> rotTime = new InputPort<float>(0.4f);

		//////////////////////////////////////////////////////////////////////////

		protected override void OnExecuted()
		{
			SplineFollower followerVal = follower.GetValue();
			float rotTimeVal = rotTime.GetValue();

			// A null follower skips the write; the action still completes, so the graph moves on
			// either way.
			if (followerVal != null)
			{
				followerVal.RotationTime = rotTimeVal;
			}
			SetAsDone();
		}
	}
}
