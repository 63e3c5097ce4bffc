/*
 * Reads the first-play status and continues the script along the true or false branch to match it.
 */
using CalmScript;

namespace AppSystem.ScriptingNodes.Actions
{
	internal sealed class FirstPlayPersistenceGetAction : BranchScriptAction
	{
		
		protected override void OnExecuted()
		{
			var firstPlayStatus = FirstPlayPersistence.GetFirstPlayStatus();
			if (firstPlayStatus)
			{
				ExecuteOnTrue();
			}
			else
			{
				ExecuteOnFalse();
			}
		}
		
	}
}
