/*
 * Outputs VersionInfo.BuildNumber for cloud builds and 0 for others, then marks the action done.
 * Obsolete with true turns any use into a compile error.
 */
using System;

using CalmScript;

namespace Versioning.Nodes
{
	[Obsolete("Please use the other node for getting the generic build number instead.", true)]
	internal sealed partial class GetCloudBuildNumberScriptAction : ScriptAction
	{
		public GetCloudBuildNumberScriptAction()
		{
			buildNumber = new OutputPort<int>();
		}
		
		protected override void OnExecuted()
		{
			if (VersionInfo.IsBuiltWithCloudBuild)
			{
				buildNumber.Value = VersionInfo.BuildNumber;
			}
			else
			{
				buildNumber.Value = 0;
			}
			
			SetAsDone();
		}
	}
}
