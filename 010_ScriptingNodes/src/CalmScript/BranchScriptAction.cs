namespace CalmScript
{
	/// <summary>
	/// An action whose flow continues on its "true" or its "false" output.
	/// </summary>
	public abstract class BranchScriptAction : ScriptAction
	{
		internal const string TrueOutput = "true";
		internal const string FalseOutput = "false";

		protected void ExecuteOnTrue()
		{
			End(TrueOutput);
		}

		protected void ExecuteOnFalse()
		{
			End(FalseOutput);
		}
	}
}
