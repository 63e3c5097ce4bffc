/*
 * Script action that starts a spline follower with whatever settings it already has, optionally
 * waiting until it stops running. With blockUntilReach false it starts the follower and finishes
 * at once; with true it keeps the follower in usedFollower, and Update finishes the action when
 * IsRunning becomes false.
 */
using CalmScript;
using Movement.Components;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	[ScriptNode("Actions/Movement/Follower/Follower Start Moving", "Makes a spline follower start moving.")]
	public class FollowerStartMoving : ScriptAction
	{
		[ScriptPort("follower", "The spline follower.")]
		private InputPort<SplineFollower> follower = new InputPort<SplineFollower>();

		[ScriptPort("blockUntilReach", "If this node will keep executing until the spline follower reached it's destination.")]
		private InputPort<bool> blockUntilReach = new InputPort<bool>(false);

		/// <summary>
		/// Set only in blocking mode; while it is null, Update finishes the action immediately.
		/// </summary>
		private SplineFollower usedFollower = null;

		//////////////////////////////////////////////////////////////////////////

		protected override void OnExecuted()
		{
			SplineFollower followerVal = follower.GetValue();
			bool blockUntilReachVal = blockUntilReach.GetValue();

			if (followerVal != null)
			{
				if (blockUntilReachVal)
				{
					usedFollower = followerVal;
					usedFollower.StartMoving();
				}
				else
				{
					// Non-blocking path: nothing is stored, so the follower keeps moving after
					// this action is done.
					followerVal.StartMoving();
					SetAsDone();
				}
			}
			else
			{
				SetAsDone();
			}
		}

		public override void Update(float dt)
		{
			if (usedFollower != null)
			{
				if (!usedFollower.IsRunning)
				{
					SetAsDone();
				}
			}
			else
			{
				SetAsDone();
			}
		}
	}
}
