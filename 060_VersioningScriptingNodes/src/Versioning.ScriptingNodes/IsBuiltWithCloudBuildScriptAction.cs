/*
 * Continues along the true branch for cloud builds and along the false branch otherwise.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed class IsBuiltWithCloudBuildScriptAction : BranchScriptAction
	{
		protected override void OnExecuted()
		{
			if (VersionInfo.IsBuiltWithCloudBuild)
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
