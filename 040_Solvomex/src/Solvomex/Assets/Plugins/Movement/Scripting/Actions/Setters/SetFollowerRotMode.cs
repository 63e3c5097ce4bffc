/*
 * Script action that writes the rotMode input into a spline follower's RotationMode and finishes
 * in the same execution.
 */
using CalmScript;
using Movement.Components;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	[ScriptNode("Actions/Movement/Follower/Set/Set Follower RotMode", "Sets the rotation mode of a spline follower.")]
	public class SetFollowerRotMode : ScriptAction
	{
		[ScriptPort("follower", "The spline follower.")]
		private InputPort<SplineFollower> follower = new InputPort<SplineFollower>();

		/// <summary>
		/// The port is constructed with RotationModes.Forward as its initial value.
		/// </summary>
		[ScriptPort("rotMode", "The rotation mode of the spline follower.")]
		private InputPort<SplineFollower.RotationModes> rotMode = new InputPort<SplineFollower.RotationModes>(SplineFollower.RotationModes.Forward);

		//////////////////////////////////////////////////////////////////////////

		protected override void OnExecuted()
		{
			SplineFollower followerVal = follower.GetValue();
			SplineFollower.RotationModes rotVal = rotMode.GetValue();

			// A null follower skips the write; the action still completes, so the graph moves on
			// either way.
			if (followerVal != null)
			{
				followerVal.RotationMode = rotVal;
			}
			SetAsDone();
		}
	}
}
