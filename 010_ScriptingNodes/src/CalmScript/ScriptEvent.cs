namespace CalmScript
{
	/// <summary>
	/// A node that starts flows: when it occurs, the flow linked to its "occurred" output runs. The event is busy
	/// until that flow has ended, and does not occur again meanwhile.
	/// </summary>
	public abstract class ScriptEvent : ScriptNode
	{
		internal const string Output = "occurred";

		protected internal bool IsBusy { get; internal set; }

		/// <summary>
		/// The executor that runs the flows of this event.
		/// </summary>
		protected ScriptExecutor LinkedExecutor
		{
			get
			{
				return OwnerScript != null ? OwnerScript.Executor : null;
			}
		}

		/// <summary>
		/// Fires the event on the given executor: its flow runs when the executor next executes its triggers.
		/// Returns false when the event is busy or its stage is not active.
		/// </summary>
		protected bool OnEventOccured(ScriptExecutor executor)
		{
			if (IsBusy || executor == null || OwnerScript.CurrentStage != Stage)
			{
				return false;
			}

			IsBusy = true;
			executor.Trigger(this);
			return true;
		}

		/// <summary>
		/// Fires the event on the executor of its own script.
		/// </summary>
		protected bool OnEventOccured()
		{
			return OnEventOccured(LinkedExecutor);
		}
	}
}
