/*
 * Script action that copies a spline follower's Acceleration to its output port and finishes
 * immediately.
 */
using CalmScript;
using Movement.Components;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	[ScriptNode("Actions/Movement/Follower/Get/Get Follower Acceleration", "Gets the acceleration of a spline follower.")]
	public sealed class GetFollowerAcceleration : ScriptAction
	{
		[ScriptPort("follower", "The spline follower.")]
		private InputPort<SplineFollower> follower = new InputPort<SplineFollower>();

		[ScriptPort("acceleration", "The acceleration of the spline follower.")]
		private OutputPort<float> acceleration = new OutputPort<float>();

		//////////////////////////////////////////////////////////////////////////

		protected override void OnExecuted()
		{
			var fol = follower.GetValue();
			if(fol != null)
			{
				acceleration.Value = fol.Acceleration;
			}
			else
			{
				// With no follower the output is reset to 0, so downstream nodes can't tell a
				// missing follower from a zero acceleration.
				acceleration.Value = 0f;
			}
			SetAsDone();
		}
	}
}
