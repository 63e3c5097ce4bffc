/*
 * Declares the node's string output port carrying the build's Git commit hash.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetGitCommitHashScriptAction
	{
		[ScriptPort("commitHash", "The Git commit hash the build was made from.")]
		private readonly OutputPort<string> commitHash;
	}
}
