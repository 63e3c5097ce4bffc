/*
 * Branch node that reads the shared sleep mode flag and continues on its true or false output to
 * match.
 */
using CalmScript;
using Settings;

namespace Settings.ScriptingNodes.SleepMode
{
    sealed class GetSettingSleepMode : BranchScriptAction
	{
		protected override void OnExecuted ()
		{
			if (Settings.PersistentSettings.Instance ().settingsOption.SleepMode) {
				base.ExecuteOnTrue ();
			} else {
				base.ExecuteOnFalse ();
			}				
		}
	}
}
