/*
 * Script action that copies a spline follower's LookAtSpline to its output port and finishes
 * immediately.
 */
using CalmScript;
using Movement.Components;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	[ScriptNode("Actions/Movement/Follower/Get/Get Follower LookAt", "Gets the look at spline of a spline follower.")]
	public sealed class GetFollowerLookAtSpline : ScriptAction
	{
		[ScriptPort("follower", "The spline follower.")]
		private InputPort<SplineFollower> follower = new InputPort<SplineFollower>();

		[ScriptPort("lookAt", "The look at spline of the spline follower.")]
		private OutputPort<SplineBehaviour> lookAt = new OutputPort<SplineBehaviour>();

		//////////////////////////////////////////////////////////////////////////

		protected override void OnExecuted()
		{
			var fol = follower.GetValue();
			if(fol != null)
			{
				lookAt.Value = fol.LookAtSpline;
			}
			else
			{
				// With no follower the output is null, the same value as a follower that has no
				// look-at spline.
				lookAt.Value = null;
			}
			SetAsDone();
		}
	}
}
