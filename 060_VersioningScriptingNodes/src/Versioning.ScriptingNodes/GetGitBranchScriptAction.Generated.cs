/*
 * Declares the node's string output port carrying the build's Git branch.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetGitBranchScriptAction
	{
		[ScriptPort("gitBranch", "The Git branch the build was made from.")]
		private readonly OutputPort<string> gitBranch;
	}
}
