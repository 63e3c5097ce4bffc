/*
 * Script action that copies a spline follower's current Spline to its output port and finishes
 * immediately.
 */
using CalmScript;
using Movement.Components;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	[ScriptNode("Actions/Movement/Follower/Get/Get Follower Spline", "Gets the spline of a spline follower.")]
	public sealed class GetFollowerSpline : ScriptAction
	{
		[ScriptPort("follower", "The spline follower.")]
		private InputPort<SplineFollower> follower = new InputPort<SplineFollower>();

		[ScriptPort("spline", "The spline of the spline follower.")]
		private OutputPort<SplineBehaviour> spline = new OutputPort<SplineBehaviour>();

		//////////////////////////////////////////////////////////////////////////

		protected override void OnExecuted()
		{
			var fol = follower.GetValue();
			if(fol != null)
			{
				spline.Value = fol.Spline;
			}
			else
			{
				// With no follower the output is null, the same value as a follower that has no
				// spline assigned.
				spline.Value = null;
			}
			SetAsDone();
		}
	}
}
