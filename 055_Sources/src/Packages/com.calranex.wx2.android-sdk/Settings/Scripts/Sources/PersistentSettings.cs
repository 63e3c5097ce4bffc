/*
 * Keeps one shared settings object, loaded from settings.json under Unity's persistent data path
 * and written back there as JSON when SettingsSaveData is called. The constructor first finds the
 * communicator user "Settings", or registers it if absent. Initialize then creates default
 * options, claims the static instance if none is held yet, and loads the file over those defaults.
 * ApplySleepModeSetting turns SleepMode into a timeout value and broadcasts it on the
 * "PreventSleep" channel, followed by an idle-timer reset. The language methods pass straight
 * through to the localization loader.
 */
using UnityEngine;
using System.IO;
using Utils;
using Localization;

namespace Settings
{
    /**
     * Persistent Settings Class for saving and loading settings data.
     */
    public class PersistentSettings
    {
        /// <summary>
        /// Message identifiers sent on the PreventSleep channel so receivers can tell the timeout
        /// broadcast from the reset broadcast.
        /// </summary>
        private const int ResetIdleTimerMessage = 1;
        private const int SetInactiveTimeout = 2;

        private static PersistentSettings singletonInstance;
        private GaldeVio.ComUser settingsComUser;

        public SettingsOption settingsOption;

        /**
         * Instances and loads
         */
        public static PersistentSettings Instance()
        {
            // Lazy creation on first call; later calls return the same object.
            if (singletonInstance == null) {
                singletonInstance = new PersistentSettings();
            }

            return singletonInstance;
        }

        /**
         * Persistent constructor
         */
        public PersistentSettings()
        {
            settingsComUser = GaldeVio.Communicator.FindUserByName("Settings");
            if(settingsComUser == null){
                settingsComUser = GaldeVio.Communicator.RegisterUser("Settings", null);
            }
            Initialize();
        }
		
		private void Initialize()
        {
            // Defaults are set before loading, so a missing or unreadable file leaves these values
            // in place.
            settingsOption = new SettingsOption();
            // Only the first instance built claims the static field, whether built here or through
            // Instance(); later direct constructions load their own copy, and Instance() still
            // returns the first.
            if (singletonInstance == null) {
                singletonInstance = this;
            }

            SettingsLoadData();
        }

        /**
         * Function for data null check
         */
        private void SettingsOptionNullCheck()
        {
            if (settingsOption == null) {
                settingsOption = new SettingsOption();
            }
        }

        #region --File I/O--

        /**
         * Save Settings option into file
         */
        public void SettingsSaveData()
        {
            try {
                // The whole file is overwritten on each save; only IOException is caught and
                // logged.
                string FileData = Json.Serialize(settingsOption, false);
                string FilePath = Path.Combine(Application.persistentDataPath, "settings.json");
                File.WriteAllText(FilePath, FileData);
            } catch (IOException ex) {
                Debug.LogException(ex);
            }
        }

        /**
         * Load Settings option from file
         */
        public void SettingsLoadData()
        {
            try {
                string FilePath = Path.Combine(Application.persistentDataPath, "settings.json");
                if (File.Exists(FilePath) == true) {
                    string FileData = File.ReadAllText(FilePath);
                    settingsOption = Json.Deserialize<SettingsOption>(FileData, false);
                }
            } catch (IOException ex) {
                Debug.LogException(ex);
            } finally {
                // Runs after a read or a failed read, so a deserialized null is replaced with
                // defaults.
                if (settingsOption == null) {
                    settingsOption = new SettingsOption();
                }
            }
        }
        #endregion

        #region --Function for settings--

        public void ApplySleepModeSetting()
        {
            GaldeVio.ComChannel pvChannel = GaldeVio.Communicator.FindOrCreateChannel("PreventSleep");
            // When no channel comes back, nothing is broadcast.
            if (pvChannel != null)
            {
                float sleepModeStatus = 0; //sets the screen not to timeout
                SettingsOptionNullCheck();
                // Example: SleepMode true sends 0, then the reset; SleepMode false sends 1, then
                // the reset.
                if (!settingsOption.SleepMode)
                {
                    sleepModeStatus = 1; //switch to default timeout mode
                }
                pvChannel.Broadcast(settingsComUser, SetInactiveTimeout, sleepModeStatus);
                pvChannel.Broadcast(settingsComUser, ResetIdleTimerMessage);
            }
        }

        public void SetLanguage(string code)
        {
            LanguageLoader.SetLanguage(code);
        }

        public string GetLanguage()
        {
            // Returns the loader's default language rather than a stored code; SettingsOption
            // holds no language field.
            return LanguageLoader.GetDefaultLanguage();
        }

        #endregion
    }
}
