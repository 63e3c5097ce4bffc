/*
 * Declares the node's DateTime output port carrying when the build was made.
 */
using System;

using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetBuildDateScriptAction
	{
		[ScriptPort("buildDate", "The timestamp of the build.")]
		private readonly OutputPort<DateTime> buildDate;
	}
}
