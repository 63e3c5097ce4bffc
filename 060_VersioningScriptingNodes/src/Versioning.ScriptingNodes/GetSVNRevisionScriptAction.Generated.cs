/*
 * Declares the node's int output port carrying the build's Subversion revision.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetSVNRevisionScriptAction
	{
		[ScriptPort("svnRevision", "The Subversion revision number of the build.")]
		private readonly OutputPort<int> svnRevision;
	}
}
