/*
 * Script action that copies a spline follower's ConstantSpeed flag to its output port and finishes
 * immediately.
 */
using CalmScript;
using Movement.Components;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	[ScriptNode("Actions/Movement/Follower/Get/Get Follower ConstantSpeed", "Gets the constant speed state of a spline follower.")]
	public sealed class GetFollowerConstantSpeed : ScriptAction
	{
		[ScriptPort("follower", "The spline follower.")]
		private InputPort<SplineFollower> follower = new InputPort<SplineFollower>();

		[ScriptPort("constantSpeed", "The constant speed state of the spline follower.")]
		private OutputPort<bool> constantSpeed = new OutputPort<bool>();

		//////////////////////////////////////////////////////////////////////////

		protected override void OnExecuted()
		{
			var fol = follower.GetValue();
			if(fol != null)
			{
				constantSpeed.Value = fol.ConstantSpeed;
			}
			else
			{
				// With no follower the output is reset to false, which reads the same as a
				// follower whose constant speed is off.
				constantSpeed.Value = false;
			}
			SetAsDone();
		}
	}
}
