/*
 * Script action that configures a spline follower with a spline, an optional look-at spline, a
 * speed and a start time, then starts it and stays active until the follower stops running.
 * OnExecuted keeps the started follower in usedFollower, and Update polls that follower's
 * IsRunning, finishing the action once it turns false.
 */
using CalmScript;
using Movement.Components;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	[ScriptNode("Actions/Movement/Follower/Follower Move Spline", "Makes a spline follower move along a specified spline with settings.")]
	public class FollowerMoveSpline : ScriptAction
	{
		[ScriptPort("follower", "The spline follower.")]
		private InputPort<SplineFollower> follower = new InputPort<SplineFollower>();

		[ScriptPort("spline", "The spline to follow.")]
		private InputPort<SplineBehaviour> spline = new InputPort<SplineBehaviour>();

		[AllowNull]
		[ScriptPort("lookAt", "The look at spline to follow.")]
		private InputPort<SplineBehaviour> lookAt = new InputPort<SplineBehaviour>();

		[ScriptPort("speed", "The speed to move at.")]
		private InputPort<float> speed = new InputPort<float>(1f);

		[ScriptPort("startTime", "The spline time to start moving at.")]
		private InputPort<float> startTime = new InputPort<float>(0f);

		/// <summary>
		/// Stays null until an execution with both a follower and a spline; Update treats null as
		/// nothing to wait for and finishes.
		/// </summary>
		private SplineFollower usedFollower = null;

		//////////////////////////////////////////////////////////////////////////

		protected override void OnExecuted()
		{
			SplineFollower followerVal = follower.GetValue();
			SplineBehaviour splineVal = spline.GetValue();
			SplineBehaviour lookAtVal = lookAt.GetValue();
			float speedVal = speed.GetValue();
			float timeVal = startTime.GetValue();

			// The follower and the spline are both required; if either is missing, the action
			// finishes at once without touching any follower.
			if (followerVal != null && splineVal != null)
			{
				usedFollower = followerVal;
				// All settings are written before StartMoving is called, so the follower already
				// holds this spline, speed and start time when it starts.
				usedFollower.Spline = splineVal;
				// lookAt is marked AllowNull, so a null input writes null into LookAtSpline.
				usedFollower.LookAtSpline = lookAtVal;
				usedFollower.Speed = speedVal;
				usedFollower.SplineTime = timeVal;
				usedFollower.StartMoving();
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
				// Finishing depends only on IsRunning, so a follower stopped by other code also
				// ends this action.
				if(!usedFollower.IsRunning)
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
