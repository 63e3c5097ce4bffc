/*
 * Tests PersistentSettings: the defaults on a fresh start, saving to settings.json and reading the
 * file back after a simulated restart, the sleep-mode messages it sends on the bus, and language
 * changes. It also tests the scripting nodes that set the settings and branch on them. The
 * settings file is deleted before and after each test. A BusRecorder listening for PreventSleep
 * captures what the settings send. Restarted clears the private static singleton by reflection, so
 * the next Instance() call builds a new object from the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Localization;
using Settings;
using UnityEngine;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>
    /// Classes in the same xUnit collection never run in parallel with each other, so tests sharing
    /// engine state don't overlap.
    /// </summary>
    [Collection("Engine")]
    public class SettingsTests : IDisposable
    {
        static readonly string SettingsFile = Path.Combine(Application.persistentDataPath, "settings.json");

        /// <summary>
        /// Captures the messages the settings send under PreventSleep. SleepMessages projects each
        /// received entry to its message and arguments.
        /// </summary>
        readonly BusRecorder preventSleep = new BusRecorder("test.sleep.listener", "PreventSleep");

        public SettingsTests()
        {
            Boot.Fresh();
            // With no file on disk, Restarted yields the defaults. File.Delete does not throw when
            // the file is already missing.
            File.Delete(SettingsFile);
        }

        public void Dispose()
        {
            preventSleep.Dispose();
            File.Delete(SettingsFile);
            // SetLanguage changes the language for the whole process, so it is set back to "en"
            // for the next test.
            LanguageLoader.SetLanguage("en");
        }

        /// <summary>The settings as a restarted app has them: read anew from settings.json.</summary>
        internal static PersistentSettings Restarted()
        {
            // The field is static, so null is passed as the target, and null is also the value
            // stored.
            typeof(PersistentSettings).GetField("singletonInstance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            return PersistentSettings.Instance();
        }

        (object message, object[] args)[] SleepMessages { get { return preventSleep.Received.Select(r => (r.message, r.args)).ToArray(); } }

        [Fact]
        public void SettingsStartAsDefaultsAreSavedAndReadBackApplySleepModeAndSetTheLanguage()
        {
            SettingsOption option = Restarted().settingsOption;
            // With no file the defaults are: sound, HD video and sleep mode off, a cache limit of
            // 1, and cellular data on.
            Assert.Equal((false, false, false, 1L, true), (option.Sound, option.HDVideo, option.SleepMode, option.CacheStorageLimitBytes, option.CellularData));

            PersistentSettings settings = PersistentSettings.Instance();
            settings.settingsOption.Sound = true;
            settings.settingsOption.SleepMode = true;
            // 5,000,000,000 is above int.MaxValue (2,147,483,647), so this checks that the limit
            // survives the save and read as a long.
            settings.settingsOption.CacheStorageLimitBytes = 5000000000L;
            settings.SettingsSaveData();
            option = Restarted().settingsOption;
            Assert.Equal((true, false, true, 5000000000L, true), (option.Sound, option.HDVideo, option.SleepMode, option.CacheStorageLimitBytes, option.CellularData));

            // Sleep mode on: the screen never times out; off: the default timeout. Each resets the idle timer.
            PersistentSettings.Instance().ApplySleepModeSetting();
            PersistentSettings.Instance().settingsOption.SleepMode = false;
            PersistentSettings.Instance().ApplySleepModeSetting();
            // Each call sends message 2 and then message 1, so two calls record 2, 1, 2, 1.
            Assert.Equal(new object[] { 2, 1, 2, 1 }, SleepMessages.Select(m => m.message).ToArray());
            // The first message 2, sent with sleep mode on, carries 0. The second, sent with sleep
            // mode off, carries 1.
            Assert.Equal((0f, 1f), ((float)SleepMessages[0].args[0], (float)SleepMessages[2].args[0]));

            Assert.NotNull(Localization.Localization.CurrentLanguageCode); // the app's texts are loaded by then
            // "AR" in upper case comes back as "ar" from the loader, from Localization and from
            // GetLanguage.
            settings.SetLanguage("AR");
            Assert.Equal(("ar", "ar", "ar"), (LanguageLoader.CurrentLanguage, Localization.Localization.CurrentLanguageCode, settings.GetLanguage()));
        }

        [Fact]
        public void SettingsNodesSetTheSettingsAndBranchOnThem()
        {
            // Starts from the defaults, because the constructor removed the file.
            Restarted();
            CalmScene.AddScreen("screen_A");
            var probes = new GameObject("Probes").transform;
            // Three Text probes under Probes. The script addresses them by path, such as
            // "Probes/Sound".
            foreach (string name in new[] { "Sound", "HDVideo", "Sleep" }) new GameObject(name, typeof(UnityEngine.UI.Text)).transform.SetParent(probes, false);
            const string N = "Settings.ScriptingNodes.";
            // On activation, the three setters write their port values. Each getter is then
            // followed by a TextSetText node, whose text is set only when the getter's value
            // matches the value given to that getter.
            var script = new ScriptDefinition()
                .Then("activated", "Screens.ScriptingNodes.ScreenActivatedEvent")
                .Then("setSound", N + "SetSettingSound", ScriptDefinition.Ports("soundPort", true))
                .Then("setHD", N + "SetSettingHDVideo", ScriptDefinition.Ports("hdVideoPort", false))
                .Then("setSleep", N + "SleepMode.SetSettingSleepMode", ScriptDefinition.Ports("sleepModePort", true))
                .Then("sound", N + "GetSettingSound", null, "true").Then("soundOn", "TextSetText", ScriptDefinition.Ports("text", "Probes/Sound", "text_2", "on"))
                .Then("hd", N + "GetSettingHDVideo", null, "false").Then("hdOff", "TextSetText", ScriptDefinition.Ports("text", "Probes/HDVideo", "text_2", "off"))
                .Then("sleep", N + "SleepMode.GetSettingSleepMode", null, "true").Then("sleepOn", "TextSetText", ScriptDefinition.Ports("text", "Probes/Sleep", "text_2", "on"));
            CalmScene.Host(script.ToString());
            CalmScene.Activate("screen_A");

            // Each probe shows its text only if its getter branched as expected after the setters
            // ran.
            Assert.Equal(new[] { "on", "off", "on" }, new[] { "Sound", "HDVideo", "Sleep" }.Select(p => probes.Find(p).GetComponent<UnityEngine.UI.Text>().text));
            SettingsOption option = PersistentSettings.Instance().settingsOption;
            Assert.Equal((true, false, true), (option.Sound, option.HDVideo, option.SleepMode));
            // Only the sleep-mode setter sent messages: one pair, 2 and then 1.
            Assert.Equal(new object[] { 2, 1 }, SleepMessages.Select(m => m.message).ToArray());
            Assert.False(File.Exists(SettingsFile)); // the nodes set the settings without saving them
        }
    }
}
