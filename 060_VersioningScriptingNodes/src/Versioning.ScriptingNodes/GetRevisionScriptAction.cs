/*
 * On execution, copies VersionInfo.Revision into the int output port created by the constructor,
 * then marks the action done.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetRevisionScriptAction : ScriptAction
	{
		public GetRevisionScriptAction()
		{
			revision = new OutputPort<int>();
		}
		
		protected override void OnExecuted()
		{
			revision.Value = VersionInfo.Revision;
			
			SetAsDone();
		}
	}
}
