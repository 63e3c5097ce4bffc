/*
 * Tests the parents' area screens (grade card, subject screen, course popup, options, language
 * choice) and the statistics and mastery figures behind them, driving each through its public
 * methods and reading private fields back through Boot. ParentArea logs in a standard-subscription
 * account with one profile and builds each screen with its prefabs and sprites set into named
 * fields. A test then fills that profile's progression, calls the screens in the order a parent
 * would, and asserts on texts, sprites and saved settings. Each test owns at most one area, and
 * disposing it resets language and settings for the next test.
 */
using System;
using System.Collections.Generic;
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
        /// <summary>
        /// Owns the account screens, server and store that every screen here is built over; Dispose
        /// releases them first.
        /// </summary>
        public readonly AccountScreens Ui = new AccountScreens();
        public readonly ProfileProgression Progression;
        /// <summary>
        /// Kept inactive by the constructor, so the month column and O/X row templates parented
        /// under it stay inactive and do not run while they serve only as templates.
        /// </summary>
        readonly GameObject prefabs = new GameObject("Parent Prefabs");

        public ParentArea()
        {
            prefabs.SetActive(false);
            // Starts from freshly loaded settings, so toggles or cache sizes left over by an
            // earlier test don't carry in.
            SettingsTests.Restarted();
            Ui.AccountMade("Noa");
            // The expiry lies thirty days ahead so the account counts as a standard subscriber;
            // the wait below depends on it.
            Ui.Server.State.FindAccount(AccountScreens.Email).StandardExpiry = DateTime.UtcNow.AddDays(30);
            Ui.LogIn(1);
            // Pumps frames until the subscription type arrives and fails the test if it never
            // does, since the grade card's subscription text needs it.
            Assert.True(Boot.FramesUntil(() => Ui.Accounts.Manager.Information.SubscriptionInformation?.Type == SubscriptionType.Standard));
            // The progression is keyed by account ID and the one profile; Single throws if the
            // listing does not hold exactly one profile.
            Progression = ProgressionManager.GetProfileProgression(Ui.Accounts.Manager.Information.AccountInformation.ID, Ui.Store.Listing.Profiles.Single());
        }

        /// <summary>
        /// Each sprite gets its own texture object, because the tests compare sprites by reference
        /// with Assert.Same and need every one to be distinct.
        /// </summary>
        static Sprite[] Sprites(int count)
        {
            return Enumerable.Range(0, count).Select(i => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero)).ToArray();
        }

        /// <summary>
        /// Walks the slash-separated path one level at a time, reusing a child of that name or
        /// creating it, and adds the given components only to the last object. For "Progress/Bar"
        /// after "Progress" exists, Progress is reused and only Bar is created under it.
        /// </summary>
        static GameObject Child(GameObject parent, string path, params Type[] types)
        {
            GameObject go = null;
            foreach (string name in path.Split('/'))
            {
                // Transform.Find is given a single name here, so only a direct child matches; that
                // is why the path is split rather than passed whole.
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
            // The grade card is tied to the given subject screen so that its subject buttons fill
            // that screen; the edit screen is left null.
            return AccountScreens.Screen<ParentGradeCard>("Grade Card", ("parentSubjectInstance", subject), ("parentEditInstance", null));
        }

        /// <summary>The course popup: a month column per learning path (its medals buttons) and an O/X row per exam keyword.</summary>
        public ParentSubjectDetail Detail(ParentSubject subject)
        {
            // The medal template carries a ButtonSound, so the test can click a copied medal to
            // open the exam popup.
            var medal = new GameObject("Medal", typeof(Image), typeof(ButtonSound));
            medal.transform.SetParent(prefabs.transform);
            var column = new GameObject("Month");
            column.transform.SetParent(prefabs.transform);
            // Boot.Add adds the component and sets each named field; the progress bar sits under
            // the Progress object, whose active state decides whether a column shows its
            // percentage.
            Boot.Add(column, typeof(ParentSubjectDetailItem), ("pfMedal", medal), ("pathName", Child(column, "Name", typeof(Text)).GetComponent<Text>()),
                ("perText", Child(column, "Percent", typeof(Text)).GetComponent<Text>()), ("progressBG", Child(column, "Progress")),
                ("progress", Child(column, "Progress/Bar", typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>()),
                ("progressSprite", Sprites(2)), ("medalSprites", Sprites(2)), ("medalGrid", Child(column, "Medals")));
            var row = new GameObject("OX");
            row.transform.SetParent(prefabs.transform);
            // The O/X row layout the test reads back: a title image with its text, and for each of
            // three tries an Answers image whose sprite marks the result.
            Child(row, "Title", typeof(Image));
            Child(row, "Title/Text", typeof(Text));
            foreach (string attempt in new[] { "1st", "2nd", "3rd" }) Child(row, attempt + "/Answers", typeof(Image));
            // Ten title sprites and two subject names are supplied; the popup for the first
            // subject shows the title "Reading".
            return AccountScreens.Screen<ParentSubjectDetail>("Subject Popup", ("parentSubjectInstance", subject), ("pfMainScrollItem", column), ("pfExamOX", row),
                ("oxSprites", Sprites(3)), ("medalSprites", Sprites(3)), ("titleTexture", Sprites(10)), ("mainTitleNames", new[] { "Reading", "Stories" }),
                ("courseColor", new Color[5]), ("courseNumberColor", new Color[5]), ("detailCourseColors", new[] { Color.red, Color.blue }));
        }

        public static ParentOption Options(long[] sizes)
        {
            // ButtonInfo is a non-public nested type, so its array and its four instances are
            // built by reflection, with Activator allowed to use a non-public constructor.
            Type info = typeof(ParentOption).GetNestedType("ButtonInfo", BindingFlags.NonPublic);
            Array infos = Array.CreateInstance(info, 4);
            for (int i = 0; i < 4; i++)
            {
                object button = Activator.CreateInstance(info, true);
                // Only the image field is set on each entry; the tests read it back per toggle
                // index to see which toggle sprite is shown.
                Boot.Set(button, "buttonImage", new GameObject("Toggle " + i, typeof(Image)).GetComponent<Image>());
                infos.SetValue(button, i);
            }
            GameObject[] guideButtons = Enumerable.Range(0, 2).Select(i =>
            {
                var button = new GameObject("Guide Button " + i, typeof(Image));
                // The grey text colour lets the guide test check that the first tab's label keeps
                // this colour after a bookmark is chosen.
                Child(button, "Text", typeof(Text)).GetComponent<Text>().color = new Color(0.5f, 0.5f, 0.5f);
                return button;
            }).ToArray();
            // The given sizes become the storage slider's steps; an empty array leaves the slider
            // continuous, as the last test shows.
            return AccountScreens.Screen<ParentOption>("Options", ("buttonInfos", infos), ("guidePenalbuttons", guideButtons),
                ("versionImage", new GameObject("Version", typeof(Image), typeof(ButtonSound)).GetComponent<Image>()), ("languageChoices", new[] { "en", "ar" }),
                ("storageSettingValues", sizes));
        }

        /// <summary>
        /// The screens go first, then the language returns to "en" and settings are reloaded, so a
        /// test that switched to Arabic or changed a toggle doesn't affect the next.
        /// </summary>
        public void Dispose()
        {
            Ui.Dispose();
            LanguageLoader.SetLanguage("en");
            SettingsTests.Restarted();
        }
    }

    /// <summary>
    /// Tests in the xUnit collection "Engine" never run in parallel, which matters because the
    /// engine, settings, language and player prefs here are shared static state.
    /// </summary>
    [Collection("Engine")]
    public class ParentAreaTests : IDisposable
    {
        ParentArea area;

        public void Dispose()
        {
            // The null check covers the tests that never build an area.
            area?.Dispose();
        }

        /// <summary>
        /// Reads an array field of the owner, takes its element at index, then reads a field of
        /// that element; for example Part&lt;Text&gt;(card, "circleClass", 0, "progress") is the
        /// first circle's percentage text.
        /// </summary>
        static T Part<T>(object owner, string group, int index, string field)
        {
            return Boot.Get<T>(((Array)Boot.Get<object>(owner, group)).GetValue(index), field);
        }

        [Fact]
        public void TheGradeCardShowsTheProfileMedalsSubjectFiguresAndSubscriptionAndTheCoursePopupShowsItsMonthsAndAnExamsTries()
        {
            area = new ParentArea();
            ProfileProgression progression = area.Progression;
            progression.AddProgression(11, 0, 1, 1003); // Letters: the first node passed, "The Ant" read
            progression.AddProgression(21, 0, 1, 1100); // Picture books: all read
            progression.AddProgression(1200, 0, 1, 1204); // Activities: all done
            // Two tries of the same exam: a nonzero answer counts as wrong, so the first try
            // misses "e" and the second misses "o".
            progression.ReportExamResults(11, 1, 1004, new[] { 0, 2, 0, 0 });
            progression.ReportExamResults(11, 1, 1004, new[] { 0, 0, 0, 1 });

            ParentSubject subject = area.Subject();
            ParentGradeCard card = area.GradeCard(subject);
            ParentSubjectDetail popup = area.Detail(subject);
            // One frame lets the screens start up; the popup starts hidden until a path is chosen.
            Engine.Frame();
            Assert.False(popup.gameObject.activeSelf);

            card.Initialize();
            // Two hundred frames let the grade card's circle and count animations reach their
            // final values before the texts are read.
            Engine.RunFrames(200);
            // Medal counts are padded to three digits; the one exam taken gives "001".
            Assert.Equal(("Noa", "2017", "001"), (Boot.Get<Text>(card, "mainName").text, Boot.Get<Text>(card, "mainAge").text, Boot.Get<Text>(card, "mainMedal").text));
            Assert.Same(Boot.Get<Sprite[]>(card, "mainIcons")[0], Boot.Get<Image>(card, "mainIcon").sprite);
            Assert.Equal("Subscribed: 2 courses", Boot.Get<Text>(card, "subscriptionText").text);
            // Reading: 3 of its 9 contents; Stories: all 5, its medal shown
            Assert.Equal(new[] { "33%", "100%" }, Enumerable.Range(0, 2).Select(i => Part<Text>(card, "circleClass", i, "progress").text));
            // The fill equals 0.33 exactly rather than 3/9, so the circle matches the rounded
            // percentage it shows.
            Assert.Equal(new[] { 0.33f, 1f }, Enumerable.Range(0, 2).Select(i => Part<Image>(card, "circleClass", i, "circle").fillAmount));
            // Only a subject whose contents are all done shows its medal.
            Assert.Equal(new[] { false, true }, Enumerable.Range(0, 2).Select(i => Part<Image>(card, "circleClass", i, "medal").gameObject.activeSelf));

            card.OnSubjectShow(0);
            Assert.Equal(("33%", "001"), (Boot.Get<Text>(subject, "topProgress").text, Boot.Get<Text>(subject, "topMedalCount").text));
            // Each row pairs a path's done/total count, its percentage and its medals: 3/8 is
            // 37.5% and shows as 37%, and the second path, with nothing done, shows 0% and 000.
            Assert.Equal(new[] { "<color=#FFFFFFFF>3</color>/8 37% 001", "<color=#FFFFFFFF>0</color>/1 0% 000" }, Enumerable.Range(0, 2)
                .Select(i => Part<Text>(subject, "infomations", i, "rightNumberProgress").text + " " + Part<Text>(subject, "infomations", i, "rightProgress").text + " " + Part<Text>(subject, "infomations", i, "rightMedalCount").text));

            subject.OnPopupShow(0);
            Assert.True(popup.gameObject.activeSelf);
            // Popup index 0 selects the first path, course 11.
            Assert.Equal((0, 11), (popup.PopupIndex, popup.CourseID));
            Assert.Equal(("001", "<color=#0df1ff>3</color>/8", "Reading"), (Boot.Get<Text>(popup, "mainMedal").text, Boot.Get<Text>(popup, "mainCount").text, Boot.Get<Text>(popup, "mainTitle").text));
            Transform columns = Boot.Get<GameObject>(popup, "mainScrollContent").transform;
            ParentSubjectDetailItem[] months = columns.GetComponentsInChildren<ParentSubjectDetailItem>();
            // The third column has an empty name and its progress background is inactive, so it
            // shows neither a name nor a percentage, giving " ".
            Assert.Equal(new[] { "Month 1 100%", "Month 2 0%", " " }, months.Select(m => Boot.Get<Text>(m, "pathName").text + " " + (Boot.Get<GameObject>(m, "progressBG").activeSelf ? Boot.Get<Text>(m, "perText").text : "")));
            // Month 2 holds the path's one exam as a single medal, shown with sprite 1 before it
            // is opened.
            GameObject medal = months[1].medalGameObjects.Single();
            Assert.Same(Boot.Get<Sprite[]>(months[1], "medalSprites")[1], medal.GetComponent<Image>().sprite);

            // Clicking the medal opens the exam popup with one row per keyword.
            medal.GetComponent<ButtonSound>().OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.True(Boot.Get<GameObject>(popup, "examPopup").activeSelf);
            Sprite[] ox = Boot.Get<Sprite[]>(popup, "oxSprites");
            Transform rows = Boot.Get<GameObject>(popup, "examScrollContent").transform;
            // Maps each try's sprite to its index in oxSprites: 0 gives "-" for a try not taken, 1
            // "O" for right, 2 "X" for wrong. Row "e" reads "XO-": wrong on the first try, right
            // on the second, no third.
            string Tries(Transform row) => string.Concat(new[] { "1st", "2nd", "3rd" }.Select(a => "-OX"[Array.IndexOf(ox, row.Find(a + "/Answers").GetComponent<Image>().sprite)]));
            Assert.Equal(new[] { "a OO-", "e XO-", "i OO-", "o OX-" }, Enumerable.Range(0, rows.childCount).Select(i => rows.GetChild(i)).Select(r => r.Find("Title/Text").GetComponent<Text>().text + " " + Tries(r)));
            // After the exam is shown, the medal takes the popup's third medal sprite.
            Assert.Same(Boot.Get<Sprite[]>(popup, "medalSprites")[2], medal.GetComponent<Image>().sprite);

            popup.OnClose();
            Engine.Frame();
            Assert.False(popup.gameObject.activeSelf);
            // Closing removes the month columns as well as hiding the popup, so the next opening
            // does not stack old columns.
            Assert.Equal(0, columns.childCount);
        }

        [Fact]
        public void TheOptionsSaveTheirTogglesLowerTheMixerForHearingProtectionSetTheCacheSizeAndLanguageAndShowTheVersionHelpAndGuide()
        {
            area = new ParentArea();
            AudioMixer mixer = AudioScene.Mixer();
            // A mixer with a master makes hearing protection able to lower the volume; without one
            // it only logs an error, as the last test shows.
            AudioScene.Master(mixer);
            var music = (MusicPlayer)Boot.Add(new GameObject("Music Player"), typeof(MusicPlayer), ("channel", "Music"), ("playlist", AudioScene.Playlist(AudioScene.Clip("A", 2f))));
            // With the backend up to date, the options show the newest-version text and keep the
            // version button disabled.
            AppStateVariables.BackendVersionOutdated = false;
            Boot.Add(new GameObject("Storage Settings"), typeof(LearningLibrary.StorageSettingsInitialization)); // of the boot scene: 1 GB at first
            // Steps are 256 MB, 512 MB, 1 GB and 2 GB; 256L << 20 is 268435456 bytes.
            ParentOption options = ParentArea.Options(new[] { 256L << 20, 512L << 20, 1L << 30, 2L << 30 });
            Engine.Frame();
            Sprite[] toggles = Boot.Get<Sprite[]>(options, "toggleImages");
            Image Toggle(SettingsToggleButton button) => Part<Image>(options, "buttonInfos", (int)button, "buttonImage");
            Assert.Equal(new[] { false, false, false, true }, Enumerable.Range(0, 4).Select(options.GetOptionValue));
            // Before toggling, the cellular-data toggle shows sprite 0 and the HD video toggle
            // sprite 1.
            Assert.Same(toggles[0], Toggle(SettingsToggleButton.CellularData).sprite);
            Assert.Same(toggles[1], Toggle(SettingsToggleButton.HDVideo).sprite);
            Assert.Equal("v" + Versioning.VersionInfo.BuildVersion, Boot.Get<Text>(options, "buildVersion").text);
            Assert.Equal("This is the newest version.", Boot.Get<Text>(options, "versionText").text);
            Assert.False(Boot.Get<Image>(options, "versionImage").GetComponent<ButtonSound>().enabled);

            using (var sleep = new BusRecorder("test.parent.sleep", "PreventSleep"))
            {
                // Every toggle is pressed once; the sleep toggle alone sends two PreventSleep
                // messages, 2 and then 1, the first with argument 0.
                foreach (SettingsToggleButton button in Enum.GetValues(typeof(SettingsToggleButton))) options.OnToggle((int)button);
                Assert.Equal(new object[] { 2, 1 }, sleep.Received.Select(r => r.message).ToArray()); // the screen stays on
                Assert.Equal(0f, (float)sleep.Received[0].args[0]);
            }
            Assert.True(mixer.GetFloat("Volume", out float volume));
            // Hearing protection now on: the mixer's Volume is at -20 dB and the music at half
            // volume.
            Assert.Equal((-20f, 0.5f), (volume, music.MusicVolume));
            Assert.Same(toggles[1], Toggle(SettingsToggleButton.CellularData).sprite);
            // Restarted reloads the settings from storage, proving each toggle was written there
            // and not just held in memory.
            SettingsOption saved = SettingsTests.Restarted().settingsOption;
            Assert.Equal((true, true, true, false), (saved.Sound, saved.HDVideo, saved.SleepMode, saved.CellularData));
            options.OnToggle((int)SettingsToggleButton.HearingProtection);
            mixer.GetFloat("Volume", out volume);
            // A second hearing-protection toggle brings the mixer back to 0 dB and the music to
            // full, and the saved Sound value follows it back to false.
            Assert.Equal((0f, 1f, false), (volume, music.MusicVolume, SettingsTests.Restarted().settingsOption.Sound));

            // The cache size: the slider's steps are the sizes offered.
            Assert.Equal((2f, "1.00GB"), (options.storageSlider.value, Boot.Get<Text>(options, "storageText").text));
            options.storageSlider.value = 1;
            Assert.Equal("512MB", Boot.Get<Text>(options, "storageText").text);
            // Moving the slider saves the new limit and applies it to the content cache at once.
            Assert.Equal((512L << 20, 512L << 20), (SettingsTests.Restarted().settingsOption.CacheStorageLimitBytes, ContentApplication.ContentCache.CacheSizeLimit));
            // A value past the last step is held at step 3, the 2 GB size.
            options.storageSlider.value = 9;
            Assert.Equal((2L << 30, "2.00GB"), (PersistentSettings.Instance().settingsOption.CacheStorageLimitBytes, Boot.Get<Text>(options, "storageText").text));

            Image[] languages = Boot.Get<Image[]>(options, "languageSelectImages");
            options.OnSetLanguage("ar");
            // Only the chosen language's mark is active: "ar" is the second choice.
            Assert.Equal(("ar", false, true), (LanguageLoader.CurrentLanguage, languages[0].gameObject.activeSelf, languages[1].gameObject.activeSelf));
            // Localized lookups now use the Arabic table; the language goes back to "en" before
            // the version text is checked below.
            Assert.Equal("يتوفر إصدار جديد.", "OLD_VERSION".LT());
            options.OnSetLanguage("en");

            AppStateVariables.BackendVersionOutdated = true;
            // Initialize re-reads the backend state, so setting the flag first is what switches
            // the text and enables the version button.
            options.Initialize();
            Assert.Equal("A new version is out.", Boot.Get<Text>(options, "versionText").text);
            Assert.True(Boot.Get<Image>(options, "versionImage").GetComponent<ButtonSound>().enabled);
            // Initialize also re-reads the saved toggles, which keep the values set above.
            Assert.Equal((true, true), (options.GetOptionValue((int)SettingsToggleButton.HDVideo), options.GetOptionValue((int)SettingsToggleButton.NoSleepMode)));

            options.OnShowHelpPopup((int)SettingsOptionButton.Storage);
            Assert.True(AccountScreens.Part<GameObject>(options, "helpPopup", "backGround").activeSelf);
            // The storage help shows its title and description in a 1000 by 300 background.
            Assert.Equal(("Storage", "How much space downloaded contents may take on this device.", new Vector2(1000, 300)), (AccountScreens.Part<Text>(options, "helpPopup", "title").text,
                AccountScreens.Part<Text>(options, "helpPopup", "desc").text, AccountScreens.Part<Image>(options, "helpPopup", "backGroundImage").rectTransform.sizeDelta));
            options.OnCloseHelpPopup();
            Assert.False(AccountScreens.Part<GameObject>(options, "helpPopup", "backGround").activeSelf);

            Transform[] panels = Boot.Get<Transform[]>(options, "guidePenals");
            // Guide panel 1 is placed at y = -400; choosing its bookmark scrolls the content panel
            // to 370 for that position.
            panels[1].localPosition = new Vector3(0, -400, 0);
            GameObject[] tabs = Boot.Get<GameObject[]>(options, "guidePenalbuttons");
            Sprite[] tab = Boot.Get<Sprite[]>(options, "guidebuttonImage");
            options.OnShowGuidePopup();
            options.OnGuideBookMark(1);
            Assert.True(Boot.Get<GameObject>(options, "guidePopup").activeSelf);
            Assert.Equal(370f, Boot.Get<Transform>(options, "contentPanel").localPosition.y);
            // The chosen bookmark's tab takes sprite 1 and the other sprite 0, while the other
            // tab's text keeps its grey.
            Assert.Equal((tab[0], tab[1]), (tabs[0].GetComponent<Image>().sprite, tabs[1].GetComponent<Image>().sprite));
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f), tabs[0].GetComponentInChildren<Text>().color);
            ScrollRect scroll = Boot.Get<ScrollRect>(options, "guideScrollRect");
            // Scroll inertia stays off after a jump and comes back only once 0.3 s of time has
            // passed.
            Assert.False(scroll.inertia);
            AudioScene.Seconds(0.3f);
            Assert.True(scroll.inertia);
            options.OnGuideValueChange(1); // "don't show again" off: the parents' main screen tutorial shows
            Assert.Equal("True", PlayerPrefs.GetString("tutorial.parentsMain"));
            // The player pref is deleted so this tutorial flag doesn't carry into other tests.
            PlayerPrefs.DeleteKey("tutorial.parentsMain");
            options.OnCloseGuidePopup();
            Assert.False(Boot.Get<GameObject>(options, "guidePopup").activeSelf);
        }

        [Fact]
        public void TheParentAreasNodesCallTheOptionsGradeCardSubjectCoursePopupAndLanguageChoice()
        {
            area = new ParentArea();
            // One exam taken with all answers right gives the card a medal count of 1.
            area.Progression.ReportExamResults(11, 1, 1004, new[] { 0, 0, 0, 0 });
            AppScene.Screen("screen_Parents");
            // The node graph runs in flow order once the screen is activated; ports name scene
            // objects by path under the host, the "hd" node goes on to its probe only on its
            // "true" output, and the data edge feeds the read popup index into the index probe's
            // text.
            var host = CalmScene.Host(@"{
                ""nodes"": [
                    { ""id"": ""activated"", ""type"": ""Screens.ScriptingNodes.ScreenActivatedEvent"" },
                    { ""id"": ""language"", ""type"": ""CalmScript.LanguageSelectCallOnButtonSelect"", ""ports"": { ""languageSelect"": ""Language Select"", ""index"": 1 } },
                    { ""id"": ""languages"", ""type"": ""CalmScript.LanguageSelectCallInitialize"", ""ports"": { ""languageSelect"": ""Language Select"" } },
                    { ""id"": ""options"", ""type"": ""ApplicationUI.ParentOptionCallInitialize"", ""ports"": { ""parentOption"": ""Options"" } },
                    { ""id"": ""toggle"", ""type"": ""ApplicationUI.ParentOptionCallOnToggle"", ""ports"": { ""parentOption"": ""Options"", ""index"": 1 } },
                    { ""id"": ""hd"", ""type"": ""ApplicationUI.ParentOptionCallGetOptionValue"", ""ports"": { ""parentOption"": ""Options"", ""index"": 1 } },
                    { ""id"": ""hdProbe"", ""type"": ""CalmScript.TextSetText"", ""ports"": { ""text"": ""Probes/HD"", ""text_2"": ""on"" } },
                    { ""id"": ""card"", ""type"": ""ApplicationUI.ParentGradeCardCallInitialize"", ""ports"": { ""parentGradeCard"": ""Grade Card"" } },
                    { ""id"": ""stop"", ""type"": ""ApplicationUI.ParentGradeCardCallOnAllStopAnimation"", ""ports"": { ""parentGradeCard"": ""Grade Card"" } },
                    { ""id"": ""subject"", ""type"": ""ApplicationUI.ParentSubjectCallInitialize"", ""ports"": { ""parentSubject"": ""Subject"" } },
                    { ""id"": ""show"", ""type"": ""ApplicationUI.ParentSubjectCallOnPopupShow"", ""ports"": { ""parentSubject"": ""Subject"", ""popupIndex"": 1 } },
                    { ""id"": ""index"", ""type"": ""ApplicationUI.ParentSubjectPopupGetPopupIndex"", ""ports"": { ""parentSubjectPopup"": ""Subject Popup"" } },
                    { ""id"": ""indexProbe"", ""type"": ""CalmScript.TextSetText"", ""ports"": { ""text"": ""Probes/Index"" } },
                    { ""id"": ""setIndex"", ""type"": ""ApplicationUI.ParentSubjectPopupSetPopupIndex"", ""ports"": { ""parentSubjectPopup"": ""Subject Popup"", ""popupIndex"": 4 } },
                    { ""id"": ""close"", ""type"": ""ApplicationUI.ParentSubjectPopupCallOnClose"", ""ports"": { ""parentSubjectPopup"": ""Subject Popup"" } }
                ],
                ""flow"": [
                    { ""from"": ""activated"", ""to"": ""language"" },
                    { ""from"": ""language"", ""to"": ""languages"" },
                    { ""from"": ""languages"", ""to"": ""options"" },
                    { ""from"": ""options"", ""to"": ""toggle"" },
                    { ""from"": ""toggle"", ""to"": ""hd"" },
                    { ""from"": ""hd"", ""output"": ""true"", ""to"": ""hdProbe"" },
                    { ""from"": ""hdProbe"", ""to"": ""card"" },
                    { ""from"": ""card"", ""to"": ""stop"" },
                    { ""from"": ""stop"", ""to"": ""subject"" },
                    { ""from"": ""subject"", ""to"": ""show"" },
                    { ""from"": ""show"", ""to"": ""index"" },
                    { ""from"": ""index"", ""to"": ""indexProbe"" },
                    { ""from"": ""indexProbe"", ""to"": ""setIndex"" },
                    { ""from"": ""setIndex"", ""to"": ""close"" }
                ],
                ""data"": [
                    { ""from"": ""index"", ""output"": ""popupIndex"", ""to"": ""indexProbe"", ""input"": ""text_2"" }
                ]
            }");
            ParentSubject subject = area.Subject();
            ParentGradeCard card = area.GradeCard(subject);
            ParentSubjectDetail popup = area.Detail(subject);
            ParentOption options = ParentArea.Options(new[] { 256L << 20, 512L << 20, 1L << 30, 2L << 30 });
            var language = AccountScreens.Screen<LanguageSelect>("Language Select", ("languageChoices", new[] { "en", "ar" }));
            var probes = new GameObject("Probes");
            foreach (string probe in new[] { "HD", "Index" }) new GameObject(probe, typeof(Text)).transform.SetParent(probes.transform);
            // Everything is parented under the host so the node ports' names, such as "Probes/HD",
            // resolve to these objects.
            foreach (Component part in new Component[] { subject, card, popup, options, language, probes.transform }) part.transform.SetParent(host.transform);
            Engine.Frame();
            card.Initialize();
            // Choosing the Reading subject first lets the node's OnPopupShow(1) pick Reading's
            // second path.
            card.OnSubjectShow(0); // the Reading circle's button

            // Activating the screen runs the whole node chain within the given frames.
            CalmScene.Activate("screen_Parents", 30);
            Image[] marks = Boot.Get<Image[]>(language, "selectImages");
            Assert.Equal(("ar", false, true), (LanguageLoader.CurrentLanguage, marks[0].gameObject.activeSelf, marks[1].gameObject.activeSelf));
            Assert.True(PersistentSettings.Instance().settingsOption.HDVideo);
            // "on" shows that toggle 1 turned HD video on and that its value was read back as
            // true; "1" is the popup index read between showing and setting it.
            Assert.Equal(("on", "1"), (probes.transform.Find("HD").GetComponent<Text>().text, probes.transform.Find("Index").GetComponent<Text>().text));
            Assert.Equal("001", Boot.Get<Text>(card, "mainMedal").text);
            Assert.Equal("0%", Part<Text>(card, "circleClass", 0, "progress").text); // its animation stopped before it began
            // The popup keeps course 12 from showing index 1; setting the index to 4 afterwards
            // does not change the course.
            Assert.Equal((12, 4), (popup.CourseID, popup.PopupIndex));
            Assert.False(popup.gameObject.activeSelf);
            // The close node hid the popup and cleared its columns.
            Assert.Equal(0, Boot.Get<GameObject>(popup, "mainScrollContent").transform.childCount);
        }

        static string Counts(ParentsStatistics.StatisticsData d)
        {
            // Percentages are fractions printed to two decimals, so 1 of 8 contents (0.125) prints
            // as 0.13.
            return string.Format("{0}: {1}/{2} exams {3}/{4} medals {5} ({6:0.00}, {7:0.00})", d.id, d.completedContentCount, d.contentCount,
                d.completedExaminationCount, d.examinationCount, d.medalCount, d.Percentage, d.ExaminationPercentage);
        }

        [Fact]
        public void StatisticsCountContentsReadAndExamsTakenPerPathCourseAndSubjectAMedalPerExamTaken()
        {
            Library.Restart();
            ProfileRecords.Clear();
            Subject reading = Library.Db.GetAllSubjects()[0];
            // With no progression every count is zero; Reading holds 9 contents and 1 exam.
            Assert.Equal("1: 0/9 exams 0/1 medals 0 (0.00, 0.00)", Counts(ParentsStatistics.GetProgressForSubject(reading, null)));

            ProfileProgression progression = ProgressionManager.GetProfileProgression(7, 1);
            progression.AddProgression(11, 0, 0, 1001);
            // Two tries of one exam count as one exam taken and one medal, even when every answer
            // on a try is wrong.
            progression.ReportExamResults(11, 1, 1004, new[] { 1, 1, 1, 1 }); // all wrong: taken all the same
            progression.ReportExamResults(11, 1, 1004, new[] { 0, 0, 0, 0 });
            ParentsStatistics.StatisticsData subject = ParentsStatistics.GetProgressForSubject(reading, progression);
            // One of 9 contents read gives 0.11, and the one exam taken gives 1.00.
            Assert.Equal("1: 1/9 exams 1/1 medals 1 (0.11, 1.00)", Counts(subject));
            Assert.Equal(new[] { "11: 1/8 exams 1/1 medals 1 (0.13, 1.00)", "12: 0/1 exams 0/0 medals 0 (0.00, 0.00)" }, subject.children.Select(Counts));
            // Path 11's 8 contents split into level 101 with 3 and no exam, and level 102 with 5
            // and the exam; the read content falls in 101.
            Assert.Equal(new[] { "101: 1/3 exams 0/0 medals 0 (0.33, 0.00)", "102: 0/5 exams 1/1 medals 1 (0.00, 1.00)" }, subject.children[0].children.Select(Counts));
            ProfileRecords.Clear();
        }

        [Fact]
        public void MasteryLevelsCountAPathsContentsAndShowAnExamsFirstThreeTriesByDateAsRightOrWrongPerAnswer()
        {
            Library.Restart();
            ProfileRecords.Clear();
            MasteryCourse letters = new CurriculumMastery().GetCourseWithID(11);
            // An unknown course ID gives null rather than an empty course.
            Assert.Null(new CurriculumMastery().GetCourseWithID(99));
            Assert.Equal(new[] { "Vowels 3 0", "Consonants 5 1" }, letters.Levels.Select(l => l.LevelName + " " + l.ContentCount + " " + l.ExamCount));

            ProfileProgression progression = ProgressionManager.GetProfileProgression(7, 1);
            progression.AddProgression(11, 0, 1, 1003);
            // Four tries with mixed answers: 0 marks a right answer, 1 a wrong one.
            foreach (int[] answers in new[] { new[] { 0, 1 }, new[] { 1, 0 }, new[] { 1, 1 }, new[] { 0, 0 } }) progression.ReportExamResults(11, 1, 1004, answers);
            // Tries are ordered by date, so this {0, 0} try, dated a day back, becomes the first
            // and the {1, 1} try, now last, is not shown: OO, then OX, then XO.
            Boot.Set(progression.GetExamResults()[3], "date", DateTime.Now.AddDays(-1)); // the last one came from another device, taken a day before
            letters.UpdateProgress(progression);
            MasteryExam exam = letters.Levels[1].Exams.Single();
            Assert.Equal((3, 1004, true), (letters.Levels[0].CompletedContentCount, exam.ContentID, exam.IsDone));
            string Tries(params bool[][] tries) => string.Join(" ", tries.Select(t => string.Concat(t.Select(right => right ? "O" : "X"))));
            Assert.Equal("OO OX XO", Tries(exam.Answers1, exam.Answers2, exam.Answers3));

            ProfileProgression other = ProgressionManager.GetProfileProgression(7, 2);
            // A profile with no records resets the counts and clears the tries, so stale results
            // from the first profile don't remain.
            letters.UpdateProgress(other);
            Assert.Equal((0, false, ""), (letters.Levels[0].CompletedContentCount, exam.IsDone, Tries(exam.Answers1, exam.Answers2, exam.Answers3).Trim()));

            exam.UpdateKeywords(new[] { new ContentParameter("contentanswers", "sun"), new ContentParameter("questions", 2), new ContentParameter("contentanswers", new[] { "moon", "night" }) });
            // Only "contentanswers" values become keywords, and an array value gives its first
            // element: "sun", then "moon" from moon and night.
            Assert.Equal(new[] { "sun", "moon" }, exam.Keywords);
            ProfileRecords.Clear();
        }

        [Fact]
        public void HearingProtectionIsSavedWithoutAnAudioMasterAndTheSliderSpansTheSizesWithoutPresetSteps()
        {
            using (var ui = new AccountScreens())
            {
                ContentApplication.ContentCache.InitializeStorage();
                PersistentSettings settings = SettingsTests.Restarted();
                settings.settingsOption.CacheStorageLimitBytes = 1L << 30;
                settings.SettingsSaveData();
                ParentOption options = ParentArea.Options(new long[0]);
                Engine.Frame();
                // Without an audio master the toggle logs exactly this one error instead of
                // throwing.
                string[] errors = LogCapture.Errors(() => options.OnToggle((int)SettingsToggleButton.HearingProtection));
                Assert.Equal(new[] { "Can't set hearing protection volume. No audio master." }, errors);
                // The toggle is still saved, so the setting survives even though the volume could
                // not change.
                Assert.True(SettingsTests.Restarted().settingsOption.Sound);

                // Without preset sizes the slider runs from 256 MB to 2 GB.
                Assert.Equal(768f / 1792f, options.storageSlider.value, 4);
                var sizes = new List<string>();
                foreach (float value in new[] { 0.5f, 0f, 1f })
                {
                    options.storageSlider.value = value;
                    // Each value is read back as the shown text and the cache limit in MB.
                    sizes.Add(Boot.Get<Text>(options, "storageText").text + " " + ContentApplication.ContentCache.CacheSizeLimit / (1 << 20));
                }
                // A value of 0.5 gives 256 + 0.5 × 1792 = 1152 MB, shown as 1152/1024 = 1.125,
                // printed "1.13GB"; the two ends give 256 MB and 2 GB.
                Assert.Equal(new[] { "1.13GB 1152", "256MB 256", "2.00GB 2048" }, sizes);
                Assert.Equal(2048L << 20, SettingsTests.Restarted().settingsOption.CacheStorageLimitBytes);
            }
            // Settings are reloaded after the screens are disposed, leaving the 2 GB limit behind
            // for no later test.
            SettingsTests.Restarted();
        }
    }
}
