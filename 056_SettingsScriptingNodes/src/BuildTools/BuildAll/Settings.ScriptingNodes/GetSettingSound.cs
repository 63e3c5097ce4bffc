/*
 * Branch node that checks the shared sound flag each time it runs and takes the true or false
 * output to match.
 */
using CalmScript;
using Settings;

namespace Settings.ScriptingNodes
{
    sealed class GetSettingSound : BranchScriptAction
	{
		protected override void OnExecuted ()
		{
			var persistentSettings = Settings.PersistentSettings.Instance ();
			if (persistentSettings.settingsOption.Sound) {
				base.ExecuteOnTrue ();
			} else {
				base.ExecuteOnFalse ();
			}				
		}
    }
}
