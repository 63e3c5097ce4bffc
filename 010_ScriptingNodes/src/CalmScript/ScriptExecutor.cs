using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalmScript
{
	/// <summary>
	/// Runs the flows of a script: the flows of the events fired since the last tick, and the actions still running.
	/// </summary>
	public sealed class ScriptExecutor
	{
		private readonly Script script;
		private readonly List<ScriptEvent> triggers = new List<ScriptEvent>();
		private readonly Queue<KeyValuePair<ScriptAction, ScriptFlow>> queue = new Queue<KeyValuePair<ScriptAction, ScriptFlow>>();
		private readonly List<ScriptAction> running = new List<ScriptAction>();
		private bool draining;

		internal ScriptExecutor(Script script)
		{
			this.script = script;
		}

		/// <summary>
		/// Runs the flows of the fired events now.
		/// </summary>
		public void ExecuteTriggers()
		{
			while (triggers.Count > 0)
			{
				ScriptEvent trigger = triggers[0];
				triggers.RemoveAt(0);
				Continue(new ScriptFlow(trigger), trigger, ScriptEvent.Output);
			}
		}

		internal void Trigger(ScriptEvent trigger)
		{
			triggers.Add(trigger);
		}

		/// <summary>
		/// Gives a frame to every running action.
		/// </summary>
		internal void UpdateRunning(float dt)
		{
			foreach (ScriptAction action in running.ToArray())
			{
				if (action.Flow != null)
				{
					action.Tick(dt);
				}
			}
		}

		/// <summary>
		/// Ends a running action and continues its flow on the given output.
		/// </summary>
		internal void Finish(ScriptAction action, string output)
		{
			ScriptFlow flow = action.Flow;
			Release(action);
			Continue(flow, action, output);
		}

		/// <summary>
		/// Drops pending and running flows (the script is unloaded).
		/// </summary>
		internal void Clear()
		{
			triggers.Clear();
			queue.Clear();
			foreach (ScriptAction action in running)
			{
				action.Flow = null;
			}

			running.Clear();
		}

		private void Release(ScriptAction action)
		{
			action.Flow.Active--;
			action.Flow = null;
			running.Remove(action);
		}

		private void Continue(ScriptFlow flow, ScriptNode from, string output)
		{
			foreach (ScriptAction next in script.GetFlowTargets(from, output))
			{
				flow.Active++;
				queue.Enqueue(new KeyValuePair<ScriptAction, ScriptFlow>(next, flow));
			}

			if (flow.Active == 0)
			{
				flow.End();
			}

			Drain();
		}

		private void Drain()
		{
			if (draining)
			{
				return;
			}

			draining = true;
			try
			{
				while (queue.Count > 0)
				{
					KeyValuePair<ScriptAction, ScriptFlow> entry = queue.Dequeue();
					ScriptAction action = entry.Key;
					ScriptFlow flow = entry.Value;

					if (action.Flow != null)
					{
						// The action is still running from another path: this path ends here.
						flow.Active--;
						Continue(flow, action, null);
						continue;
					}

					action.Flow = flow;
					running.Add(action);
					if (!ScriptNode.Guard(action.Execute) && action.Flow == flow)
					{
						// A failed action ends its path of the flow, so that its event does not stay busy.
						Release(action);
						Continue(flow, action, null);
					}
				}
			}
			finally
			{
				draining = false;
			}
		}

		/// <summary>
		/// Runs the flow linked to a trigger port of a running action.
		/// </summary>
		internal void Trigger(TriggerPort port)
		{
			Continue(new ScriptFlow(port), port.Node, port.Name);
		}
	}

	/// <summary>
	/// One run of the flow of an event: it lasts while any of its actions is queued or running.
	/// </summary>
	internal sealed class ScriptFlow
	{
		public ScriptFlow(ScriptEvent trigger)
		{
			Trigger = trigger;
		}

		public ScriptEvent Trigger { get; private set; }

		public int Active { get; set; }

		public ScriptFlow(TriggerPort port)
		{
			Port = port;
		}

		/// <summary>
		/// The trigger port that started the flow, when an action's port started it.
		/// </summary>
		public TriggerPort Port { get; private set; }

		/// <summary>
		/// The flow has ended: its event may occur again, or its trigger port completes.
		/// </summary>
		public void End()
		{
			if (Trigger != null)
			{
				Trigger.IsBusy = false;
			}

			if (Port != null)
			{
				TriggerPort port = Port;
				Port = null;
				port.OnCompleted();
			}
		}
	}
}
