/*
 * Script action that writes the constantSpeed input into a spline follower's ConstantSpeed flag
 * and finishes in the same execution.
 */
using CalmScript;
using Movement.Components;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	[ScriptNode("Actions/Movement/Follower/Set/Set Follower ConstantSpeed", "Sets the constant speed state of a spline follower.")]
	public class SetFollowerConstantSpeed : ScriptAction
	{
		[ScriptPort("follower", "The spline follower.")]
		private InputPort<SplineFollower> follower = new InputPort<SplineFollower>();

		[ScriptPort("constantSpeed", "The constant speed state of the spline follower.")]
		private InputPort<bool> constantSpeed = new InputPort<bool>(false);

		//////////////////////////////////////////////////////////////////////////

		protected override void OnExecuted()
		{
			SplineFollower followerVal = follower.GetValue();
			bool constVal = constantSpeed.GetValue();

			// A null follower skips the write; the action still completes, so the graph moves on
			// either way.
			if (followerVal != null)
			{
				followerVal.ConstantSpeed = constVal;
			}
			SetAsDone();
		}
	}
}
