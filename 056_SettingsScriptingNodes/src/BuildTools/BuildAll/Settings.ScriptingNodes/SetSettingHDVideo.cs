/*
 * Script action that writes the boolean from its input port into the shared HD video flag, then
 * marks itself done.
 */
using CalmScript;
using Settings;

namespace Settings.ScriptingNodes
{
    sealed class SetSettingHDVideo : ScriptAction
    {
        public InputPort<bool> hdVideoPort = new InputPort<bool>();

        protected override void OnExecuted()
        {
            Settings.PersistentSettings.Instance().settingsOption.HDVideo = hdVideoPort;
            base.SetAsDone();
        }
    }
}
