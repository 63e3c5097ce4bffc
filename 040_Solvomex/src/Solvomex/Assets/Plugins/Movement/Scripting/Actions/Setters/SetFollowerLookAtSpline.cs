/*
 * Script action that writes the lookAt input into a spline follower's LookAtSpline and finishes in
 * the same execution.
 */
using CalmScript;
using Movement.Components;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	[ScriptNode("Actions/Movement/Follower/Set/Set Follower LookAt", "Sets the look at spline of a spline follower.")]
	public class SetFollowerLookAtSpline : ScriptAction
	{
		[ScriptPort("follower", "The spline follower.")]
		private InputPort<SplineFollower> follower = new InputPort<SplineFollower>();

		[AllowNull]
		[ScriptPort("lookAt", "The look at spline of the spline follower.")]
		private InputPort<SplineBehaviour> lookAt = new InputPort<SplineBehaviour>();

		//////////////////////////////////////////////////////////////////////////

		protected override void OnExecuted()
		{
			SplineFollower followerVal = follower.GetValue();
			SplineBehaviour lookAtVal = lookAt.GetValue();
			
			// Only the follower is checked; a null lookAt still gets written, so LookAtSpline is
			// set to null.
			if (followerVal != null)
			{
				followerVal.LookAtSpline = lookAtVal;
			}
			SetAsDone();
		}
	}
}
