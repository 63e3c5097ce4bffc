/*
 * On execution, copies VersionInfo.SVNRevision into the int output port created by the
 * constructor, then marks the action done.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetSVNRevisionScriptAction : ScriptAction
	{
		public GetSVNRevisionScriptAction()
		{
			svnRevision = new OutputPort<int>();
		}
		
		protected override void OnExecuted()
		{
			svnRevision.Value = VersionInfo.SVNRevision;
			
			SetAsDone();
		}
	}
}
