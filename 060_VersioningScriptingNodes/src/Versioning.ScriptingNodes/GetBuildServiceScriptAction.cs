/*
 * On execution, copies VersionInfo.BuildService into the string output port created by the
 * constructor, then marks the action done.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetBuildServiceScriptAction : ScriptAction
	{
		public GetBuildServiceScriptAction()
		{
			buildService = new OutputPort<string>();
		}
		
		protected override void OnExecuted()
		{
			buildService.Value = VersionInfo.BuildService;
			
			SetAsDone();
		}
	}
}
