/*
 * Script action that copies a spline follower's Speed to its output port and finishes immediately.
 */
using CalmScript;
using Movement.Components;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	[ScriptNode("Actions/Movement/Follower/Get/Get Follower Speed", "Gets the speed of a spline follower.")]
	public sealed class GetFollowerSpeed : ScriptAction
	{
		[ScriptPort("follower", "The spline follower.")]
		private InputPort<SplineFollower> follower = new InputPort<SplineFollower>();

		[ScriptPort("speed", "The speed of the spline follower.")]
		private OutputPort<float> speed = new OutputPort<float>();

		//////////////////////////////////////////////////////////////////////////

		protected override void OnExecuted()
		{
			var fol = follower.GetValue();
			if(fol != null)
			{
				speed.Value = fol.Speed;
			}
			else
			{
				// With no follower the output is reset to 0, which looks the same as a stationary
				// speed.
				speed.Value = 0f;
			}
			SetAsDone();
		}
	}
}
