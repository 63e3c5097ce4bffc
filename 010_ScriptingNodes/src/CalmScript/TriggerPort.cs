using System;

namespace CalmScript
{
	/// <summary>
	/// A flow output of an action, named by its port: when the action triggers it, the flow linked to it runs, and
	/// <see cref="Completed"/> occurs once that flow has ended.
	/// </summary>
	public sealed class TriggerPort : OutputPort
	{
		/// <summary>
		/// Occurs when the flow started by <see cref="Trigger"/> has ended.
		/// </summary>
		public event Action<TriggerPort> Completed;

		internal override Type ValueType { get { return typeof(TriggerPort); } }

		internal override object RawValue { get { return null; } }

		/// <summary>
		/// Runs the flow linked to this port on the executor.
		/// </summary>
		public void Trigger(ScriptExecutor executor)
		{
			executor.Trigger(this);
		}

		internal void OnCompleted()
		{
			Action<TriggerPort> completed = Completed;
			if (completed != null)
			{
				completed(this);
			}
		}
	}
}
