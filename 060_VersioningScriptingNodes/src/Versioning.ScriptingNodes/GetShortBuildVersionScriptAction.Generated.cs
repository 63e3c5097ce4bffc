/*
 * Declares the string output port carrying the version's first two components.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetShortBuildVersionScriptAction
	{
		[ScriptPort("shortBuildVersion", "The first two components of the version string.")]
		private readonly OutputPort<string> shortBuildVersion;
	}
}
