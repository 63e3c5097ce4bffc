/*
 * Declares the node's int output port carrying the build's revision number.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetRevisionScriptAction
	{
		[ScriptPort("revision", "The revision number of the build.")]
		private readonly OutputPort<int> revision;
	}
}
