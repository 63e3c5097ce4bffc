/*
 * Script action that writes its port's boolean into the shared sleep mode flag, calls the
 * setting's apply step after that write, and then marks itself done.
 */
using CalmScript;
using Settings;

namespace Settings.ScriptingNodes.SleepMode
{
    sealed class SetSettingSleepMode : ScriptAction
	{
		public InputPort<bool> sleepModePort = new InputPort<bool>();

		protected override void OnExecuted ()
		{
			Settings.PersistentSettings.Instance ().settingsOption.SleepMode = sleepModePort;
			Settings.PersistentSettings.Instance ().ApplySleepModeSetting ();
			base.SetAsDone ();
		}
	}
}
