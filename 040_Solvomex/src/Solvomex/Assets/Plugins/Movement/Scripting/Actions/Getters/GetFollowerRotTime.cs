/*
 * Script action that copies a spline follower's RotationTime to its output port and finishes
 * immediately.
 */
using CalmScript;
using Movement.Components;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	[ScriptNode("Actions/Movement/Follower/Get/Get Follower RotTime", "Gets the rotation time of a spline follower.")]
	public sealed class GetFollowerRotTime : ScriptAction
	{
		[ScriptPort("follower", "The spline follower.")]
		private InputPort<SplineFollower> follower = new InputPort<SplineFollower>();

		[ScriptPort("rotTime", "The rotation time of the spline follower.")]
		private OutputPort<float> rotTime = new OutputPort<float>();

		//////////////////////////////////////////////////////////////////////////

		protected override void OnExecuted()
		{
			var fol = follower.GetValue();
			if(fol != null)
			{
				rotTime.Value = fol.RotationTime;
			}
			else
			{
				// With no follower the output is reset to 0 rather than keeping a previous
				// execution's value.
				rotTime.Value = 0f;
			}
			SetAsDone();
		}
	}
}
