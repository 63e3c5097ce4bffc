/*
 * Builds an int output port and, on execution, fills it with VersionInfo.AndroidVersionCode before
 * marking the action done.
 */
using CalmScript;

namespace Versioning.Nodes
{
	internal sealed partial class GetAndroidVersionCodeScriptAction : ScriptAction
	{
		public GetAndroidVersionCodeScriptAction()
		{
			versionCode = new OutputPort<int>();
		}
		
		protected override void OnExecuted()
		{
			versionCode.Value = VersionInfo.AndroidVersionCode;
			
			SetAsDone();
		}
	}
}
