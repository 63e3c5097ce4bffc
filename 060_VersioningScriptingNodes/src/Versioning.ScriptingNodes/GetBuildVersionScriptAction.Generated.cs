/*
 * Declares the string output port carrying the dotted version, with the fourth component dropped.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetBuildVersionScriptAction
	{
		[ScriptPort("buildVersion", "The dotted version string, without a fourth component.")]
		private readonly OutputPort<string> buildVersion;
	}
}
