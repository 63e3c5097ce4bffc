/*
 * On execution, copies VersionInfo.BuildVersion into the string output port created by the
 * constructor, then marks the action done.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetBuildVersionScriptAction : ScriptAction
	{
		public GetBuildVersionScriptAction()
		{
			buildVersion = new OutputPort<string>();
		}
		
		protected override void OnExecuted()
		{
			buildVersion.Value = VersionInfo.BuildVersion;
			
			SetAsDone();
		}
	}
}
