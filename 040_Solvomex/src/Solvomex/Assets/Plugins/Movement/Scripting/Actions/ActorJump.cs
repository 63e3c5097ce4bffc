/*
 * Moves an actor along a quadratic Bezier arc from its current position to a destination over a
 * fixed time, optionally blending its rotation. OnExecuted captures the transform, pauses the
 * actor's NavMeshAgent, SplineFollower and GroundMover, and builds the curve. Update advances a
 * timer and places the transform on the curve. OnFinishedJump hands movement back and marks the
 * action done. Only components this action actually paused are stored for restoring.
 */
using NavMeshAgent = UnityEngine.AI.NavMeshAgent;
using CalmScript;
using Movement.Components;
using Movement.Splines;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	[ScriptNode("Actions/Actors/Actor Jump", "Makes an actor jump to a desired position.")]
	public sealed class ActorJumpScriptAction : ScriptAction
	{
		[ScriptPort("actor", "The actor.")]
		private InputPort<ScriptActor> actor = new InputPort<ScriptActor>();

		[ScriptPort("destination", "The jump destination.")]
		private InputPort<Vector3> destination = new InputPort<Vector3>();

		[ScriptPort("ignoreRotation", "If rotation is ignored for this jump. If this is enabled, this action will not take control over the rotation.")]
		private InputPort<bool> ignoreRotation = new InputPort<bool>(true);

		[ScriptPort("desiredRot", "The desired rotation.")]
		private InputPort<Quaternion> desiredRot = new InputPort<Quaternion>();

		[ScriptPort("jumpHeight", "The jump height.")]
		private InputPort<float> jumpHeight = new InputPort<float>(2f);

		[AllowOnlyPositive]
		[ScriptPort("jumpTime", "The jump time (in seconds).")]
		private InputPort<float> jumpTime = new InputPort<float>(1f);

		private Transform tmpTransform = null;
		private float tmpTime = 0f;
		private float tmpTimer = 0f;

		private QuadraticBezierCurve jumpCurve = null;

		private bool useRotation = false;
		private Quaternion fromRot = Quaternion.identity;
		private Quaternion toRot = Quaternion.identity;

		private GroundMover deactivatedGroundMover = null;
		private NavMeshAgent stoppedAgent = null;

		//////////////////////////////////////////////////////////////////////////

		protected override void OnInit(bool stage)
		{
			// Cleared on init so a new run never restores components paused by an earlier run.
			deactivatedGroundMover = null;
			stoppedAgent = null;

			base.OnInit(stage);
		}

		protected override void OnExecuted()
		{
			//Set up all needed vars.
			var actorVal = actor.GetValue();
			if (actorVal != null && actorVal.Transform)
			{
				tmpTransform = actorVal.Transform;
				tmpTime = jumpTime.GetValue();
				tmpTimer = 0f;

				//Stop all movement components.
				NavMeshAgent agent = actorVal.GetComponent<NavMeshAgent>();
				if (agent != null)
				{
					stoppedAgent = agent;
					agent.isStopped = true;

					agent.updatePosition = false; //Don't let the NavMeshAgent override the jump position!
					agent.updateRotation = false; //Don't let the NavMeshAgent override the jump rotation!
				}

				SplineFollower follower = actorVal.GetComponent<SplineFollower>();
				if (follower != null)
				{
					follower.StopMoving();
				}

				//The GroundMover does not stop updating position or rotation, so managing the "enabled" state ourselves is crucial.
				GroundMover ground = actorVal.GetComponent<GroundMover>();
				// A mover that was already inactive is not remembered, so it stays off after
				// landing.
				if (ground != null && ground.IsActive)
				{
					deactivatedGroundMover = ground;

					ground.IsActive = false;
				}

				//Set up movement bezier curve.
				useRotation = !ignoreRotation.GetValue();

				if(useRotation)
				{
					fromRot = tmpTransform.rotation;
					toRot = desiredRot.GetValue();
				}

				Vector3 fromDest = tmpTransform.position;
				Vector3 toDest = destination.GetValue();
				// The control point is raised by twice the jump height because a quadratic Bezier
				// only gets halfway to its control point. Jumping from y 0 to y 0 with height 2
				// puts the control point at y 4, and the curve peaks at y 2 when t is 0.5.
				Vector3 middleDest = Vector3.Lerp(fromDest, toDest, 0.5f) + new Vector3(0f, jumpHeight * 2f, 0f);

				jumpCurve = new QuadraticBezierCurve(fromDest, middleDest, toDest);
			}
			else
			{
				// With no actor transform nothing is set up, and Update then finishes at once.
				SetAsDone();
			}
		}

		public override void Update(float dt)
		{
			if(tmpTransform != null)
			{
				tmpTimer += dt;

				//This action ends itself when done.
				if(tmpTimer < tmpTime)
				{
					//Jump.
					float t = tmpTimer / tmpTime;
					Vector3 pos = jumpCurve.Evaluate(t);
					tmpTransform.position = pos;

					if(useRotation)
					{
						tmpTransform.rotation = Quaternion.Lerp(fromRot, toRot, t);
                    }
				}
				else
				{
					//Jump done.
					Vector3 pos = jumpCurve.Evaluate(1f);
					tmpTransform.position = pos;

					if (useRotation)
					{
						tmpTransform.rotation = Quaternion.Lerp(fromRot, toRot, 1f);
					}

					OnFinishedJump();
				}
			}
			else
			{
				OnFinishedJump();
			}

			base.Update(dt);
        }

		private void OnFinishedJump()
		{
			//Reenable GroundMover.
			if (deactivatedGroundMover != null)
			{
				deactivatedGroundMover.IsActive = true;
			}

			deactivatedGroundMover = null;

			//Give control back to the NavMeshAgent at the landing position.
			if (stoppedAgent != null)
			{
				if (tmpTransform != null)
				{
					// The agent's position stayed frozen during the jump, so it is warped to the
					// landing point before updatePosition is turned back on. Otherwise the agent
					// would move the transform back toward the takeoff point.
					stoppedAgent.Warp(tmpTransform.position);
				}

				stoppedAgent.updatePosition = true;
				stoppedAgent.updateRotation = true;
				stoppedAgent.isStopped = false;
			}

			stoppedAgent = null;

			SetAsDone();
        }
	}
}
