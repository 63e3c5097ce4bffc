/*
 * Script action that copies the boolean from its sound port into the shared sound flag, then marks
 * itself done.
 */
using CalmScript;
using Settings;

namespace Settings.ScriptingNodes
{
    sealed class SetSettingSound : ScriptAction
	{
		public InputPort<bool> soundPort = new InputPort<bool>();

		protected override void OnExecuted()
		{
			Settings.PersistentSettings.Instance().settingsOption.Sound = soundPort;
			base.SetAsDone();
		}
	}
}
