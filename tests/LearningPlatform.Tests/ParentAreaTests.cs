using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AppSystem;
using ApplicationUI;
using Accounts;
using Audio;
using BackendAPI;
using LibraryContent;
using LibraryContent.Database;
using LibraryProgression;
using Localization;
using Settings;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>
    /// The parents' area of 022 as its scenes hold it, over the account screens' CommonUI and the backend stand-in: a
    /// logged-in account with a profile "Noa" and its progression, the grade card, the subject screen and its course
    /// popup (ParentSubjectDetail, with its month column and O/X row prefabs), the options and the language choice.
    /// </summary>
    sealed class ParentArea : IDisposable
    {
        public readonly AccountScreens Ui = new AccountScreens();
        public readonly int Profile;
        public readonly ProfileProgression Progression;
        readonly GameObject prefabs = new GameObject("Parent Prefabs");
        readonly Content exam = Library.Db.GetContentByID(1004);
        readonly ContentParameter[] examParameters;

        public ParentArea()
        {
            prefabs.SetActive(false);
            ResetSettings();
            Ui.AccountMade("Noa");
            Ui.Server.State.FindAccount(AccountScreens.Email).StandardExpiry = DateTime.UtcNow.AddDays(30);
            Ui.LogIn(1);
            Assert.True(Boot.FramesUntil(() => Ui.Accounts.Manager.Information.SubscriptionInformation?.Type == SubscriptionType.Standard));
            Profile = Ui.Store.Listing.Profiles.Single();
            Progression = ProgressionManager.GetProfileProgression(Ui.Accounts.Manager.Information.AccountInformation.ID, Profile);
            // The letter quiz asks for the keywords of its four questions.
            examParameters = exam.Parameters;
            Boot.Set(exam, "parameters", examParameters.Concat(new[] { "a", "e", "i", "o" }.Select(k => new ContentParameter("contentanswers", new[] { k }))).ToArray());
        }

        /// <summary>The settings as a restarted app has them, read anew from its settings.json.</summary>
        public static PersistentSettings ResetSettings()
        {
            typeof(PersistentSettings).GetField("singletonInstance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            return PersistentSettings.Instance();
        }

        public static Sprite[] Sprites(int count)
        {
            return Enumerable.Range(0, count).Select(i => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero)).ToArray();
        }

        static GameObject Child(GameObject parent, string path, params Type[] types)
        {
            GameObject go = null;
            foreach (string name in path.Split('/'))
            {
                Transform found = parent.transform.Find(name);
                go = found != null ? found.gameObject : new GameObject(name);
                go.transform.SetParent(parent.transform);
                parent = go;
            }
            foreach (Type type in types) go.AddComponent(type);
            return go;
        }

        public ParentSubject Subject()
        {
            return AccountScreens.Screen<ParentSubject>("Subject");
        }

        public ParentGradeCard GradeCard(ParentSubject subject)
        {
            return AccountScreens.Screen<ParentGradeCard>("Grade Card", ("parentSubjectInstance", subject), ("parentEditInstance", null));
        }

        /// <summary>The course popup: a month column per learning path (its medals buttons) and an O/X row per exam keyword.</summary>
        public ParentSubjectDetail Detail(ParentSubject subject)
        {
            var medal = new GameObject("Medal", typeof(Image), typeof(ButtonSound));
            medal.transform.SetParent(prefabs.transform);
            var column = new GameObject("Month");
            column.transform.SetParent(prefabs.transform);
            Boot.Add(column, typeof(ParentSubjectDetailItem), ("pfMedal", medal), ("pathName", Child(column, "Name", typeof(Text)).GetComponent<Text>()),
                ("perText", Child(column, "Percent", typeof(Text)).GetComponent<Text>()), ("progressBG", Child(column, "Progress")),
                ("progress", Child(column, "Progress/Bar", typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>()),
                ("progressSprite", Sprites(2)), ("medalSprites", Sprites(2)), ("medalGrid", Child(column, "Medals")));
            var row = new GameObject("OX");
            row.transform.SetParent(prefabs.transform);
            Child(row, "Title", typeof(Image));
            Child(row, "Title/Text", typeof(Text));
            foreach (string attempt in new[] { "1st", "2nd", "3rd" }) Child(row, attempt + "/Answers", typeof(Image));
            return AccountScreens.Screen<ParentSubjectDetail>("Subject Popup", ("parentSubjectInstance", subject), ("pfMainScrollItem", column), ("pfExamOX", row),
                ("oxSprites", Sprites(3)), ("medalSprites", Sprites(3)), ("titleTexture", Sprites(10)), ("mainTitleNames", new[] { "Reading", "Stories" }),
                ("courseColor", new Color[5]), ("courseNumberColor", new Color[5]), ("detailCourseColors", new[] { Color.red, Color.blue }));
        }

        public ParentOption Options()
        {
            Type info = typeof(ParentOption).GetNestedType("ButtonInfo", BindingFlags.NonPublic);
            Array infos = Array.CreateInstance(info, 4);
            for (int i = 0; i < 4; i++)
            {
                object button = Activator.CreateInstance(info, true);
                Boot.Set(button, "buttonImage", new GameObject("Toggle " + i, typeof(Image)).GetComponent<Image>());
                infos.SetValue(button, i);
            }
            GameObject[] guideButtons = Enumerable.Range(0, 2).Select(i =>
            {
                var button = new GameObject("Guide Button " + i, typeof(Image));
                Child(button, "Text", typeof(Text)).GetComponent<Text>().color = new Color(0.5f, 0.5f, 0.5f);
                return button;
            }).ToArray();
            return AccountScreens.Screen<ParentOption>("Options", ("buttonInfos", infos), ("guidePenalbuttons", guideButtons),
                ("versionImage", new GameObject("Version", typeof(Image), typeof(ButtonSound)).GetComponent<Image>()), ("languageChoices", new[] { "en", "ar" }),
                ("storageSettingValues", new[] { 256L << 20, 512L << 20, 1L << 30, 2L << 30 }));
        }

        public static T Field<T>(object target, string field) { return Boot.Get<T>(target, field); }

        public void Dispose()
        {
            Boot.Set(exam, "parameters", examParameters);
            Ui.Dispose();
            LanguageLoader.SetLanguage("en");
            ResetSettings();
        }
    }

    [Collection("Engine")]
    public class ParentAreaTests : IDisposable
    {
        ParentArea area;

        public void Dispose()
        {
            area?.Dispose();
        }

        static T Part<T>(object owner, string group, int index, string field)
        {
            return Boot.Get<T>(((Array)Boot.Get<object>(owner, group)).GetValue(index), field);
        }

        static T Part<T>(object owner, string group, string field)
        {
            return Boot.Get<T>(Boot.Get<object>(owner, group), field);
        }

        [Fact]
        public void TheGradeCardShowsTheProfileMedalsSubjectFiguresAndSubscriptionAndTheCoursePopupShowsItsMonthsAndAnExamsTries()
        {
            area = new ParentArea();
            ProfileProgression progression = area.Progression;
            progression.AddProgression(11, 0, 1, 1003); // Letters: the first node passed, "The Ant" read
            progression.AddProgression(21, 0, 1, 1100); // Picture books: all read
            progression.AddProgression(1200, 0, 1, 1204); // Activities: all done
            progression.ReportExamResults(11, 1, 1004, new[] { 0, 2, 0, 0 });
            progression.ReportExamResults(11, 1, 1004, new[] { 0, 0, 0, 1 });

            ParentSubject subject = area.Subject();
            ParentGradeCard card = area.GradeCard(subject);
            ParentSubjectDetail popup = area.Detail(subject);
            Engine.Frame();
            Assert.False(popup.gameObject.activeSelf);

            card.Initialize();
            Engine.RunFrames(200);
            Assert.Equal(("Noa", "2017", "001"), (ParentArea.Field<Text>(card, "mainName").text, ParentArea.Field<Text>(card, "mainAge").text, ParentArea.Field<Text>(card, "mainMedal").text));
            Assert.Same(ParentArea.Field<Sprite[]>(card, "mainIcons")[0], ParentArea.Field<Image>(card, "mainIcon").sprite);
            Assert.Equal("Subscribed: 2 courses", ParentArea.Field<Text>(card, "subscriptionText").text);
            // Reading: 3 of its 5 contents; Stories: all 5, its medal shown
            Assert.Equal(new[] { "60%", "100%" }, Enumerable.Range(0, 2).Select(i => Part<Text>(card, "circleClass", i, "progress").text));
            Assert.Equal(new[] { 0.6f, 1f }, Enumerable.Range(0, 2).Select(i => Part<Image>(card, "circleClass", i, "circle").fillAmount));
            Assert.Equal(new[] { false, true }, Enumerable.Range(0, 2).Select(i => Part<Image>(card, "circleClass", i, "medal").gameObject.activeSelf));

            card.OnSubjectShow(0);
            Assert.Equal(("60%", "001"), (ParentArea.Field<Text>(subject, "topProgress").text, ParentArea.Field<Text>(subject, "topMedalCount").text));
            Assert.Equal(new[] { "<color=#FFFFFFFF>3</color>/4 75% 001", "<color=#FFFFFFFF>0</color>/1 0% 000" }, Enumerable.Range(0, 2)
                .Select(i => Part<Text>(subject, "infomations", i, "rightNumberProgress").text + " " + Part<Text>(subject, "infomations", i, "rightProgress").text + " " + Part<Text>(subject, "infomations", i, "rightMedalCount").text));

            subject.OnPopupShow(0);
            Assert.True(popup.gameObject.activeSelf);
            Assert.Equal((0, 11), (popup.PopupIndex, popup.CourseID));
            Assert.Equal(("001", "<color=#0df1ff>3</color>/4", "Reading"), (ParentArea.Field<Text>(popup, "mainMedal").text, ParentArea.Field<Text>(popup, "mainCount").text, ParentArea.Field<Text>(popup, "mainTitle").text));
            Transform columns = ParentArea.Field<GameObject>(popup, "mainScrollContent").transform;
            ParentSubjectDetailItem[] months = columns.GetComponentsInChildren<ParentSubjectDetailItem>();
            Assert.Equal(new[] { "Month 1 100%", "Month 2 0%", " " }, months.Select(m => ParentArea.Field<Text>(m, "pathName").text + " " + (ParentArea.Field<GameObject>(m, "progressBG").activeSelf ? ParentArea.Field<Text>(m, "perText").text : "")));
            GameObject medal = months[1].medalGameObjects.Single();
            Assert.Same(ParentArea.Field<Sprite[]>(months[1], "medalSprites")[1], medal.GetComponent<Image>().sprite);

            medal.GetComponent<ButtonSound>().OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.True(ParentArea.Field<GameObject>(popup, "examPopup").activeSelf);
            Sprite[] ox = ParentArea.Field<Sprite[]>(popup, "oxSprites");
            Transform rows = ParentArea.Field<GameObject>(popup, "examScrollContent").transform;
            string Tries(Transform row) => string.Concat(new[] { "1st", "2nd", "3rd" }.Select(a => "-OX"[Array.IndexOf(ox, row.Find(a + "/Answers").GetComponent<Image>().sprite)]));
            Assert.Equal(new[] { "a OO-", "e XO-", "i OO-", "o OX-" }, Enumerable.Range(0, rows.childCount).Select(i => rows.GetChild(i)).Select(r => r.Find("Title/Text").GetComponent<Text>().text + " " + Tries(r)));
            Assert.Same(ParentArea.Field<Sprite[]>(popup, "medalSprites")[2], medal.GetComponent<Image>().sprite);

            popup.OnClose();
            Engine.Frame();
            Assert.False(popup.gameObject.activeSelf);
            Assert.Equal(0, columns.childCount);
        }

        [Fact]
        public void TheOptionsSaveTheirTogglesLowerTheMixerForHearingProtectionSetTheCacheSizeAndLanguageAndShowTheVersionHelpAndGuide()
        {
            area = new ParentArea();
            AudioMixer mixer = AudioScene.Mixer();
            AudioScene.Master(mixer);
            var music = (MusicPlayer)Boot.Add(new GameObject("Music Player"), typeof(MusicPlayer), ("channel", "Music"), ("playlist", AudioScene.Playlist(AudioScene.Clip("A", 2f))));
            AppStateVariables.BackendVersionOutdated = false;
            Boot.Add(new GameObject("Storage Settings"), typeof(LearningLibrary.StorageSettingsInitialization)); // of the boot scene: 1 GB at first
            ParentOption options = area.Options();
            Engine.Frame();
            Sprite[] toggles = ParentArea.Field<Sprite[]>(options, "toggleImages");
            Image Toggle(SettingsToggleButton button) => Part<Image>(options, "buttonInfos", (int)button, "buttonImage");
            Assert.Equal(new[] { false, false, false, true }, Enumerable.Range(0, 4).Select(options.GetOptionValue));
            Assert.Same(toggles[0], Toggle(SettingsToggleButton.CellularData).sprite);
            Assert.Same(toggles[1], Toggle(SettingsToggleButton.HDVideo).sprite);
            Assert.Equal("v" + Versioning.VersionInfo.BuildVersion, ParentArea.Field<Text>(options, "buildVersion").text);
            Assert.Equal("This is the newest version.", ParentArea.Field<Text>(options, "versionText").text);
            Assert.False(ParentArea.Field<Image>(options, "versionImage").GetComponent<ButtonSound>().enabled);

            using (var sleep = new BusRecorder("test.parent.sleep", "PreventSleep"))
            {
                foreach (SettingsToggleButton button in Enum.GetValues(typeof(SettingsToggleButton))) options.OnToggle((int)button);
                Assert.Equal(new object[] { 2, 1 }, sleep.Received.Select(r => r.message).ToArray()); // the screen stays on
                Assert.Equal(0f, (float)sleep.Received[0].args[0]);
            }
            Assert.True(mixer.GetFloat("Volume", out float volume));
            Assert.Equal((-20f, 0.5f), (volume, music.MusicVolume));
            Assert.Same(toggles[1], Toggle(SettingsToggleButton.CellularData).sprite);
            SettingsOption saved = ParentArea.ResetSettings().settingsOption;
            Assert.Equal((true, true, true, false), (saved.Sound, saved.HDVideo, saved.SleepMode, saved.CellularData));
            options.OnToggle((int)SettingsToggleButton.HearingProtection);
            mixer.GetFloat("Volume", out volume);
            Assert.Equal((0f, 1f, false), (volume, music.MusicVolume, ParentArea.ResetSettings().settingsOption.Sound));

            // The cache size: the slider's steps are the sizes offered.
            Assert.Equal((2f, "1.00GB"), (options.storageSlider.value, ParentArea.Field<Text>(options, "storageText").text));
            options.storageSlider.value = 1;
            Assert.Equal("512MB", ParentArea.Field<Text>(options, "storageText").text);
            Assert.Equal((512L << 20, 512L << 20), (ParentArea.ResetSettings().settingsOption.CacheStorageLimitBytes, ContentApplication.ContentCache.CacheSizeLimit));
            options.storageSlider.value = 9;
            Assert.Equal((2L << 30, "2.00GB"), (PersistentSettings.Instance().settingsOption.CacheStorageLimitBytes, ParentArea.Field<Text>(options, "storageText").text));

            Image[] languages = ParentArea.Field<Image[]>(options, "languageSelectImages");
            options.OnSetLanguage("ar");
            Assert.Equal(("ar", false, true), (LanguageLoader.CurrentLanguage, languages[0].gameObject.activeSelf, languages[1].gameObject.activeSelf));
            Assert.Equal("يتوفر إصدار جديد.", "OLD_VERSION".LT());
            options.OnSetLanguage("en");

            AppStateVariables.BackendVersionOutdated = true;
            options.Initialize();
            Assert.Equal("A new version is out.", ParentArea.Field<Text>(options, "versionText").text);
            Assert.True(ParentArea.Field<Image>(options, "versionImage").GetComponent<ButtonSound>().enabled);
            Assert.Equal((true, true), (options.GetOptionValue((int)SettingsToggleButton.HDVideo), options.GetOptionValue((int)SettingsToggleButton.NoSleepMode)));

            options.OnShowHelpPopup((int)SettingsOptionButton.Storage);
            Assert.True(Part<GameObject>(options, "helpPopup", "backGround").activeSelf);
            Assert.Equal(("Storage", "How much space downloaded contents may take on this device.", new Vector2(1000, 300)), (Part<Text>(options, "helpPopup", "title").text,
                Part<Text>(options, "helpPopup", "desc").text, Part<Image>(options, "helpPopup", "backGroundImage").rectTransform.sizeDelta));
            options.OnCloseHelpPopup();
            Assert.False(Part<GameObject>(options, "helpPopup", "backGround").activeSelf);

            Transform[] panels = ParentArea.Field<Transform[]>(options, "guidePenals");
            panels[1].localPosition = new Vector3(0, -400, 0);
            GameObject[] tabs = ParentArea.Field<GameObject[]>(options, "guidePenalbuttons");
            Sprite[] tab = ParentArea.Field<Sprite[]>(options, "guidebuttonImage");
            options.OnShowGuidePopup();
            options.OnGuideBookMark(1);
            Assert.True(ParentArea.Field<GameObject>(options, "guidePopup").activeSelf);
            Assert.Equal(370f, ParentArea.Field<Transform>(options, "contentPanel").localPosition.y);
            Assert.Equal((tab[0], tab[1]), (tabs[0].GetComponent<Image>().sprite, tabs[1].GetComponent<Image>().sprite));
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f), tabs[0].GetComponentInChildren<Text>().color);
            ScrollRect scroll = ParentArea.Field<ScrollRect>(options, "guideScrollRect");
            Assert.False(scroll.inertia);
            AudioScene.Seconds(0.3f);
            Assert.True(scroll.inertia);
            options.OnGuideValueChange(1); // "don't show again" off: the parents' main screen tutorial shows
            Assert.Equal("True", PlayerPrefs.GetString("tutorial.parentsMain"));
            PlayerPrefs.DeleteKey("tutorial.parentsMain");
            options.OnCloseGuidePopup();
            Assert.False(ParentArea.Field<GameObject>(options, "guidePopup").activeSelf);
        }
    }
}
