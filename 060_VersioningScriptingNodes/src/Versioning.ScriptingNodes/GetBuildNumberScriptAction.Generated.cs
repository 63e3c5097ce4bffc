/*
 * Declares the node's int output port carrying the build service's build number.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetBuildNumberScriptAction
	{
		[ScriptPort("buildNumber", "The build number given by the build service.")]
		private readonly OutputPort<int> buildNumber;
	}
}
