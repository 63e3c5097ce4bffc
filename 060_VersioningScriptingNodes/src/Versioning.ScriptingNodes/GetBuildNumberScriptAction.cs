/*
 * On execution, copies VersionInfo.BuildNumber into the int output port created by the
 * constructor, then marks the action done.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetBuildNumberScriptAction : ScriptAction
	{
		public GetBuildNumberScriptAction()
		{
			buildNumber = new OutputPort<int>();
		}
		
		protected override void OnExecuted()
		{
			buildNumber.Value = VersionInfo.BuildNumber;
			
			SetAsDone();
		}
	}
}
