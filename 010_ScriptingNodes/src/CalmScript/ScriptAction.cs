namespace CalmScript
{
	/// <summary>
	/// A node run by a flow. When flow reaches it, <see cref="OnExecuted"/> is called once; the action then runs
	/// (and gets Update each frame) until it ends with <see cref="SetAsDone"/>, which continues the flow on its
	/// "done" output.
	/// </summary>
	public abstract class ScriptAction : ScriptNode
	{
		internal const string DoneOutput = "done";

		/// <summary>
		/// The flow the action is running in, or null when it is not running.
		/// </summary>
		internal ScriptFlow Flow { get; set; }

		protected abstract void OnExecuted();

		protected void SetAsDone()
		{
			End(DoneOutput);
		}

		internal void Execute()
		{
			OnExecuted();
		}

		internal void End(string output)
		{
			if (Flow != null)
			{
				OwnerScript.Executor.Finish(this, output);
			}
		}

		/// <summary>
		/// The executor running this action, or null when it is not running.
		/// </summary>
		protected ScriptExecutor CurrentExecutor
		{
			get
			{
				return Flow != null ? OwnerScript.Executor : null;
			}
		}
	}
}
