/*
 * Declares the node's int output port carrying the Android version code.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetAndroidVersionCodeScriptAction
	{
		[ScriptPort("versionCode", "The Android bundle version code.")]
		private readonly OutputPort<int> versionCode;
	}
}
