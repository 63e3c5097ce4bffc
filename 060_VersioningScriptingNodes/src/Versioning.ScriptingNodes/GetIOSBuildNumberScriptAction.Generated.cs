/*
 * Declares a string, not int, output port for the iOS build number.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetIOSBuildNumberScriptAction
	{
		[ScriptPort("buildNumber", "The iOS build number.")]
		private readonly OutputPort<string> buildNumber;
	}
}
