/*
 * Declares the node's string output port carrying the full version string.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetFullBuildVersionScriptAction
	{
		[ScriptPort("fullBuildVersion", "The full version string.")]
		private readonly OutputPort<string> fullBuildVersion;
	}
}
