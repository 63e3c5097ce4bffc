/*
 * Declares the action's boolean input port, which carries the first-play status to set.
 */
using CalmScript;

namespace AppSystem.ScriptingNodes.Actions
{
	internal sealed partial class FirstPlayPersistenceSetAction
	{
		[ScriptPort("firstPlayStatus", "The first play status to set.")]
		private readonly InputPort<bool> firstPlayStatusPort;
	}
}
