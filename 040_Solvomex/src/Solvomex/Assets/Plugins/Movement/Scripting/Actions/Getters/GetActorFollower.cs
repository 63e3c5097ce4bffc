/*
 * Script action that outputs an actor's spline follower, obtained with GetOrAddComponent, and
 * finishes immediately.
 */
using CalmScript;
using Movement.Components;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	[ScriptNode("Actions/Actors/Get/Get Actor Follower", "Gets the spline follower of an actor.")]
	public sealed class GetActorFollower : ScriptAction
	{
		[ScriptPort("actor", "The actor.")]
		private InputPort<ScriptActor> actor = new InputPort<ScriptActor>();

		[ScriptPort("follower", "The spline follower.")]
		private OutputPort<SplineFollower> follower = new OutputPort<SplineFollower>();

		//////////////////////////////////////////////////////////////////////////

		protected override void OnExecuted()
		{
			var actorVal = actor.GetValue();
			if (actorVal != null)
			{
				follower.Value = actorVal.GetOrAddComponent<SplineFollower>();
			}
			else
			{
				// A null actor writes null to the output instead of leaving the value from an
				// earlier execution.
				follower.Value = null;
			}
			SetAsDone();
		}
	}
}
