/*
 * Script action that teleports an actor to a position by handing the same point to each movement
 * component found on it: a NavMeshAgent, a GroundMover and a MovementAnimator. Each component is
 * optional and checked on its own, so an actor with only some of them is still moved by those it
 * has.
 */
using CalmScript;
using Movement.Components;
using NavMeshAgent = UnityEngine.AI.NavMeshAgent;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	[ScriptNode("Actions/Actors/Actor Warp", "Warps an actor to a specific position. Takes care of most movement issues.")]
	public sealed class ActorWarpScriptAction : ScriptAction
	{
		[ScriptPort("actor", "The actor to warp.")]
		private InputPort<ScriptActor> actor = new InputPort<ScriptActor>();

		[ScriptPort("position", "The position to warp to.")]
		private InputPort<Vector3> warpPos = new InputPort<Vector3>();

		//////////////////////////////////////////////////////////////////////////

		protected override void OnExecuted()
		{
			var actorVal = actor.GetValue();
			// A null actor skips all moving, yet the action is still marked done below, so it
			// finishes in one execution either way.
			if (actorVal != null)
			{
				Vector3 pos = warpPos.GetValue();

				//Move NavMeshAgent.
				var agent = actorVal.GetComponent<NavMeshAgent>();
				if(agent != null)
				{
					agent.Warp(pos);
				}

				//Move GroundMover.
				var ground = actorVal.GetComponent<GroundMover>();
				if(ground != null)
				{
					ground.Warp(pos);
				}

				var anim = actorVal.GetComponent<MovementAnimator>();
				if(anim != null)
				{
					//Force update MovementAnimator, since it does not catch up in time by itself.
					anim.UpdatePosition(pos);
				}
			}
			// Reached on every path, so this action never stays active across updates.
			SetAsDone();
		}
	}
}
