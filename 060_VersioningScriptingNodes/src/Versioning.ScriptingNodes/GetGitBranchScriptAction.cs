/*
 * On execution, copies VersionInfo.GitBranch into the string output port created by the
 * constructor, then marks the action done.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetGitBranchScriptAction : ScriptAction
	{
		public GetGitBranchScriptAction()
		{
			gitBranch = new OutputPort<string>();
		}
		
		protected override void OnExecuted()
		{
			gitBranch.Value = VersionInfo.GitBranch;
			
			SetAsDone();
		}
	}
}
