/*
 * On execution, copies VersionInfo.IOSBuildNumber into a string output port, not an int one, then
 * marks the action done.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetIOSBuildNumberScriptAction : ScriptAction
	{
		public GetIOSBuildNumberScriptAction()
		{
			buildNumber = new OutputPort<string>();
		}
		
		protected override void OnExecuted()
		{
			buildNumber.Value = VersionInfo.IOSBuildNumber;
			
			SetAsDone();
		}
	}
}
