/*
 * Script branch node that reads the shared HD video flag on every run and continues down exactly
 * one of its two outputs: true when the flag is set, false otherwise.
 */
using CalmScript;
using Settings;

namespace Settings.ScriptingNodes
{
    sealed class GetSettingHDVideo : BranchScriptAction
    {
        protected override void OnExecuted()
        {
            var persistentSettings = Settings.PersistentSettings.Instance();
            if (persistentSettings.settingsOption.HDVideo)
            {
                base.ExecuteOnTrue();
            }
            else
            {
                base.ExecuteOnFalse();
            }
        }
    }
}
