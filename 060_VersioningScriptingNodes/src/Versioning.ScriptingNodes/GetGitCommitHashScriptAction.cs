/*
 * On execution, copies VersionInfo.GitCommitHash into the string output port created by the
 * constructor, then marks the action done.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetGitCommitHashScriptAction : ScriptAction
	{
		public GetGitCommitHashScriptAction()
		{
			commitHash = new OutputPort<string>();
		}
		
		protected override void OnExecuted()
		{
			commitHash.Value = VersionInfo.GitCommitHash;
			
			SetAsDone();
		}
	}
}
