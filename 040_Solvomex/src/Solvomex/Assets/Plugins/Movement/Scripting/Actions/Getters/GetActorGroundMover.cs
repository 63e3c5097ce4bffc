/*
 * Script action that outputs an actor's ground mover, obtained with GetOrAddComponent, and
 * finishes immediately.
 */
using Movement.Components;
using CalmScript;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	[ScriptNode("Actions/Actors/Get/Get Actor GroundMover", "Gets the ground mover of an actor.")]
	public sealed class GetActorGroundMover : ScriptAction
	{
		[ScriptPort("actor", "The actor.")]
		private InputPort<ScriptActor> actor = new InputPort<ScriptActor>();

		[ScriptPort("groundMover", "The ground mover.")]
		private OutputPort<GroundMover> mover = new OutputPort<GroundMover>();

		//////////////////////////////////////////////////////////////////////////

		protected override void OnExecuted()
		{
			var actorVal = actor.GetValue();
			if (actorVal != null)
			{
				mover.Value = actorVal.GetOrAddComponent<GroundMover>();
			}
			else
			{
				// A null actor writes null to the output instead of leaving the value from an
				// earlier execution.
				mover.Value = null;
			}
			SetAsDone();
		}
	}
}
