/*
 * On execution, copies VersionInfo.ReleaseName into the string output port created by the
 * constructor, then marks the action done.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetReleaseNameScriptAction : ScriptAction
	{
		public GetReleaseNameScriptAction()
		{
			releaseName = new OutputPort<string>();
		}
		
		protected override void OnExecuted()
		{
			releaseName.Value = VersionInfo.ReleaseName;
			
			SetAsDone();
		}
	}
}
