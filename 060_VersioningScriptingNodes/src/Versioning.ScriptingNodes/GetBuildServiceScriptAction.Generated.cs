/*
 * Declares the node's string output port carrying the build service's name.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetBuildServiceScriptAction
	{
		[ScriptPort("buildService", "The name of the build service used for the build.")]
		private readonly OutputPort<string> buildService;
	}
}
