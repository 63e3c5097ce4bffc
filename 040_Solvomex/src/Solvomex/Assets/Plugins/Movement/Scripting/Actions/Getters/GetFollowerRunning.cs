/*
 * Script action that copies a spline follower's IsRunning state to its output port and finishes
 * immediately.
 */
using CalmScript;
using Movement.Components;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	[ScriptNode("Actions/Movement/Follower/Get/Get Follower Running", "Gets the running state of a spline follower.")]
	public sealed class GetFollowerRunning : ScriptAction
	{
		[ScriptPort("follower", "The spline follower.")]
		private InputPort<SplineFollower> follower = new InputPort<SplineFollower>();

		[ScriptPort("isRunning", "The running state of the spline follower.")]
		private OutputPort<bool> isRunning = new OutputPort<bool>();

		//////////////////////////////////////////////////////////////////////////

		protected override void OnExecuted()
		{
			var fol = follower.GetValue();
			if(fol != null)
			{
				isRunning.Value = fol.IsRunning;
			}
			else
			{
				// With no follower the output is false, so a missing follower reads as one that is
				// not running.
				isRunning.Value = false;
			}
			SetAsDone();
		}
	}
}
