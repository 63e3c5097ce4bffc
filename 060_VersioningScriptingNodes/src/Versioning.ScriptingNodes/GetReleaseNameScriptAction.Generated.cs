/*
 * Declares the node's string output port carrying a test build's release name.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetReleaseNameScriptAction
	{
		[ScriptPort("releaseName", "The release name of a test build.")]
		private readonly OutputPort<string> releaseName;
	}
}
