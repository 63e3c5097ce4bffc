/*
 * Declares the node's int output port carrying the build number.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetCloudBuildNumberScriptAction
	{
		[ScriptPort("buildNumber", "The Cloud Build build number, or 0.")]
		private readonly OutputPort<int> buildNumber;
	}
}
