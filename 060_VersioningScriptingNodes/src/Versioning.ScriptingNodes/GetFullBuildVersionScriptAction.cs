/*
 * On execution, copies VersionInfo.FullBuildVersion into the string output port created by the
 * constructor, then marks the action done.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetFullBuildVersionScriptAction : ScriptAction
	{
		public GetFullBuildVersionScriptAction()
		{
			fullBuildVersion = new OutputPort<string>();
		}
		
		protected override void OnExecuted()
		{
			fullBuildVersion.Value = VersionInfo.FullBuildVersion;
			
			SetAsDone();
		}
	}
}
