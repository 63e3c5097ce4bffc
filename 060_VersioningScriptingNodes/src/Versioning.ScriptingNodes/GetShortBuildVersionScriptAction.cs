/*
 * On execution, copies VersionInfo.ShortBuildVersion into the string output port created by the
 * constructor, then marks the action done, ending the node.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetShortBuildVersionScriptAction : ScriptAction
	{
		public GetShortBuildVersionScriptAction()
		{
			shortBuildVersion = new OutputPort<string>();
		}
		
		protected override void OnExecuted()
		{
			shortBuildVersion.Value = VersionInfo.ShortBuildVersion;
			
			SetAsDone();
		}
	}
}
