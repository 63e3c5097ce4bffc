/*
 * Boots the app inside the test process and drives it frame by frame to check its start-up, its
 * backend and network status, and content playback. AppScene puts back the process-wide statics a
 * previous boot left (library, database flag, profile records, session, backend flags, settings
 * singleton) before calling Boot.App and building the boot scene with a rewritten backend
 * configuration. Each test then waits on state names with RunUntil and inspects AppStateVariables,
 * the content cache, stats and progression. Disposing the scene disposes the accounts and turns
 * main-thread callback invocation back off.
 */
using System;
using System.IO;
using System.Linq;
using AppSystem;
using Audio;
using BackendAPI;
using GaldeVio;
using LearningLibrary;
using LearningPath;
using LibraryContent;
using LibraryContent.Database;
using LibraryProgression;
using LibraryStats;
using static LibraryStats.ProfileStats;
using Profiles;
using Screens;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using Server = BackendServer.Server;

namespace LearningPlatform.Tests
{
    /// <summary>
    /// The app started as player/Program.cs starts it (AppSystem and the boot scene's objects), on a fresh persistent
    /// data folder, its backend configuration pointing at the server stand-in or, offline, at a port where nothing
    /// listens.
    /// </summary>
    sealed class AppScene : IDisposable
    {
        /// <summary>
        /// GetField with NonPublic|Static finds only private or internal static fields; for any
        /// other field it returns null, and the SetValue calls below would then throw
        /// NullReferenceException.
        /// </summary>
        const System.Reflection.BindingFlags Static = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;
        /// <summary>
        /// Field initializers run before the constructor body, so the accounts and their server
        /// exist before the app boots and reads its endpoint.
        /// </summary>
        public readonly AccountScene Accounts = new AccountScene();

        /// <summary>
        /// All static resets come before Boot.App so the boot sees the values of a first start, not
        /// those of the previous test in the same process.
        /// </summary>
        public AppScene(bool online = true)
        {
            Library.Restart();
            Library.Rerun(typeof(ContentDatabaseDownloader));
            // Sets UpdateDatabasesState's private static flag back to false, as it stands on the
            // first load.
            typeof(UpdateDatabasesState).GetField("hasRegisteredResourceDatabase", Static).SetValue(null, false);
            ProfileRecords.Clear();
            Session.DefaultSession = null;
            AppStateVariables.BackendAccessAvailable = AppStateVariables.BackendVersionOutdated = AppStateVariables.BackendVersionUnsupported = false;
            AppStateVariables.BackendApplicationVersion = 0;
            // With the singleton gone the settings are read again; the offline test writes
            // settings.json after this constructor and still sees its limit, so the read happens
            // during the frames RunUntil runs.
            typeof(Settings.PersistentSettings).GetField("singletonInstance", Static).SetValue(null, null);
            Boot.App();
            // Offline the app gets a localhost URL on BackendStandIn.ClosedPort(), so its backend
            // requests fail and BackendAccessAvailable stays false. Both forms end in "/" like the
            // replaced text.
            string endpoint = online ? Server.BaseUrl : "http://localhost:" + BackendStandIn.ClosedPort() + "/";
            BootScene.Create(new TextAsset(Resources.Load<TextAsset>("Backend/Development").text.Replace("http://localhost:8640/", endpoint)));
        }

        public Server Server { get { return Accounts.Server; } }

        public static StateMachine States { get { return AppSystem.AppSystem.Application.States; } }

        /// <summary>
        /// PeekTopState returns the top state's id, and UserStates maps it back to the name it was
        /// registered under, such as "ApplicationRunning".
        /// </summary>
        public static string State { get { return States.UserStates.GetStateName(States.PeekTopState()); } }

        /// <summary>Runs frames until the app has changed to the state.</summary>
        public static void RunUntil(string state)
        {
            // Also waits for StateChangeInProgress to clear, so callers never continue halfway
            // through a transition. The message is built after FramesUntil returns, so it names
            // the state the app ended in.
            Assert.True(Boot.FramesUntil(() => State == state && !States.StateChangeInProgress), "the app is in " + State + ", not " + state);
        }

        /// <summary>A kid's profile in the local store, selected.</summary>
        public int SelectedProfile()
        {
            // Each call adds a new profile, so a second call selects a different one, which the
            // progression test relies on.
            ProfilesManager store = Accounts.Store;
            int profile = store.Listing.AddProfile();
            store.Selection.SelectProfile(profile);
            return profile;
        }

        /// <summary>A screen as its scene holds it: a BasicScreen showing an object.</summary>
        public static GameObject Screen(string id)
        {
            // The visible content is a separate object passed as screenObject; returning it lets
            // tests check activeSelf as the screen manager shows and hides screens.
            var content = new GameObject(id + " content");
            // Boot.Add sets the named fields on the new component from the name and value pairs.
            Boot.Add(new GameObject(id), "Screens.BasicScreen", ("uniqueScreenID", id), ("screenObject", content));
            return content;
        }

        /// <summary>The content loading screen as the playback screens hold it: its characters, progress bar and back button.</summary>
        public static ApplicationUI.LoadingScreen LoadingScreen()
        {
            // Each character has an Image with two Text children, "Name" and "Shadow".
            GameObject Character(int i)
            {
                var character = new GameObject("Character " + i, typeof(Image));
                new GameObject("Name", typeof(Text)).transform.SetParent(character.transform);
                new GameObject("Shadow", typeof(Text)).transform.SetParent(character.transform);
                return character;
            }
            // The pattern gets a RectTransform because its sizeDelta width shows the progress: the
            // loading screen test expects 590 at progress 0.5.
            return (ApplicationUI.LoadingScreen)Boot.Add(new GameObject("Loading Screen"), typeof(ApplicationUI.LoadingScreen),
                ("characters", new[] { Character(0), Character(1) }), ("progressText", new GameObject("Progress Text", typeof(Text)).GetComponent<Text>()),
                ("progressBarPattern", new GameObject("Pattern", typeof(RectTransform), typeof(RawImage))), ("progressEcco", new GameObject("Ecco")),
                ("progressBar", new GameObject("Progress Bar")), ("backButton", new GameObject("Back", typeof(Image), typeof(Button))));
        }

        public void Dispose()
        {
            Accounts.Dispose();
            // The progression test turns this on; setting it back here keeps later scenes from
            // inheriting it.
            Configuration.InvokeCallbacksOnMainThread = false;
        }
    }

    /// <summary>
    /// xUnit runs tests of one collection one after another, which these need because every
    /// AppScene rewrites the same statics.
    /// </summary>
    [Collection("Engine")]
    public class AppStartTests
    {
        [Fact]
        public void TheSplashWaitsForAppInitTheKeySessionAndTheDatabaseUpdateOnlineAndForTheBackendCheckOffline()
        {
            using (var app = new AppScene())
            using (var log = new LogCapture())
            {
                AppScene.RunUntil("ApplicationRunning");
                Assert.True(AppStateVariables.BackendAccessAvailable);
                Assert.Equal(1, Applications.ApplicationID);
                // Online the app holds a default session that is not tied to an account.
                Assert.False(Session.DefaultSession.IsAccountSession);
                Assert.Equal("Bee Song", Library.Db.GetContentByID(1006).Name); // the backend's newer database
                // Substring(21) drops the 21-character prefix "SystemLoadingScreen: ", leaving
                // "Hide", "Show", "Hide".
                Assert.Equal(new[] { "Hide", "Show", "Hide" }, log.Texts().Where(t => t.StartsWith("SystemLoadingScreen: ")).Select(t => t.Substring(21)));
                // 1024 * 1024 * 1024 = 1073741824 bytes.
                Assert.Equal(1024L * 1024 * 1024, ContentApplication.ContentCache.CacheSizeLimit); // the default: none set
            }

            using (var app = new AppScene(online: false))
            {
                // Written before RunUntil so the settings read during the boot frames see it;
                // 268435456 = 256 * 1024 * 1024, the value asserted below.
                File.WriteAllText(Path.Combine(Application.persistentDataPath, "settings.json"), "{\"cacheStorageLimitBytes\":268435456}");
                AppScene.RunUntil("ApplicationRunning");
                Assert.False(AppStateVariables.BackendAccessAvailable);
                Assert.Null(Session.DefaultSession);
                // Without the backend the database is not updated, so content 1006 from the newer
                // database is absent.
                Assert.Null(Library.Db.GetContentByID(1006));
                Assert.Equal(256L * 1024 * 1024, ContentApplication.ContentCache.CacheSizeLimit);
            }
        }

        [Fact]
        public void TheNetworkStatusFollowsTheBackendGoingAwayAndComingBackAndTheDevicesNetwork()
        {
            using (var app = new AppScene())
            {
                AppScene.RunUntil("ApplicationRunning");
                // The port is kept so a new server can take it and the configured URL still
                // reaches it.
                int port = app.Server.Port;
                app.Server.Dispose();
                // The cast truncates; with a frame time of 0.02 s, 60 / 0.02 runs 3000 frames.
                Engine.RunFrames((int)(60 / Engine.FrameTime)); // checked again a minute after the last answer
                Assert.True(Boot.FramesUntil(() => !AppStateVariables.BackendAccessAvailable));

                using (var again = new Server())
                {
                    // Same port, so no change to the app's configuration is needed for it to find
                    // the server again.
                    again.Start(port);
                    Engine.RunFrames((int)(10 / Engine.FrameTime)); // and every ten seconds while it is away
                    Assert.True(Boot.FramesUntil(() => AppStateVariables.BackendAccessAvailable));
                }

                // Reachability is set directly, and one frame is enough for both flags to follow
                // it.
                Application.SetInternetReachability(NetworkReachability.ReachableViaCarrierDataNetwork); // the device on mobile data
                Engine.Frame();
                // Carrier data makes both flags true; NotReachable below makes both false.
                Assert.Equal((true, true), (AppStateVariables.NetworkAccessAvailable, AppStateVariables.CellularNetwork));
                Application.SetInternetReachability(NetworkReachability.NotReachable);
                Engine.Frame();
                Assert.Equal((false, false), (AppStateVariables.NetworkAccessAvailable, AppStateVariables.CellularNetwork));
            }
        }

        [Fact]
        public void AVersionTheBackendNoLongerSupportsGetsNoSessionAndOneOlderThanItsLatestIsOutdated()
        {
            using (var app = new AppScene())
            {
                // Changed before RunUntil so the first version check already sees it. A minimum of
                // 2 lies above the app's version: no session is made and the database is not
                // updated, so 1006 stays absent.
                lock (app.Server.State) app.Server.State.Settings["apps"][0]["minVersion"] = 2;
                AppScene.RunUntil("ApplicationRunning");
                Assert.True(AppStateVariables.BackendVersionUnsupported);
                Assert.Null(Session.DefaultSession);
                Assert.Null(Library.Db.GetContentByID(1006));
            }

            using (var app = new AppScene())
            {
                // Only the latest version is raised and the minimum is kept, so the app is
                // outdated but still supported, gets a session, and reports the backend's version
                // 2 as a long.
                lock (app.Server.State) app.Server.State.Settings["apps"][0]["version"] = 2;
                AppScene.RunUntil("ApplicationRunning");
                Assert.Equal((true, false, 2L), (AppStateVariables.BackendVersionOutdated, AppStateVariables.BackendVersionUnsupported, AppStateVariables.BackendApplicationVersion));
                Assert.NotNull(Session.DefaultSession);
            }
        }
    }

    [Collection("Engine")]
    public class ContentPlaybackTests
    {
        static ContentStatistics Stats(int profile, int content)
        {
            // Account 0 is the account the selected local profiles belong to, as the progression
            // test's AccountID of 0 shows.
            StatsManager.GetProfileStats(0L, profile).GetContentLifeTimeStats(content, out ContentStatistics stats);
            return stats;
        }

        [Fact]
        public void AnExercisePlayedOnTheBusDownloadsItsFilesPausesTheMusicCountsItsResultsAndExitsToThePreviousScreen()
        {
            using (var app = new AppScene())
            using (var loading = new BusRecorder("Loading Screen", "Application.ExerciseLoadingChannel"))
            using (var bus = new BusRecorder("Script", "AppSystem"))
            {
                AppScene.RunUntil("ApplicationRunning");
                int profile = app.SelectedProfile();
                AudioScene.Master(AudioScene.Mixer());
                // The playlist's clip lasts 60 s, so it is still going when the music is checked
                // after the 1.5 s waits.
                var music = (MusicPlayer)Boot.Add(new GameObject("Music Player"), typeof(MusicPlayer), ("channel", "Music"), ("playlist", AudioScene.Playlist(AudioScene.Clip("A", 60f))));
                GameObject home = AppScene.Screen("screen_HomeMenu");
                AppScene.Screen("screen_ContentPlayback");
                ScreenManager.Global.SetActiveScreen("screen_HomeMenu");
                Content trace = Library.Db.GetContentByID(1002);
                LearningPathContentInformation.SetRecentlyStartedContent(trace); // played from the map's content panel

                // Message 0 with content id 1002 on the AppSystem channel starts playback, which
                // moves the app to ContentPlaybackState.
                Communicator.FindOrCreateChannel("AppSystem").Broadcast(bus.User, 0, 1002);
                AppScene.RunUntil("ContentPlaybackState");
                // Every asset file of the content must be in the cache once playback starts.
                Assert.All(trace.GetAssetFiles(), file => Assert.True(ContentApplication.ContentCache.AssetIsAvailable(file)));
                // The loading channel's last count is (1, 1) and its last progress 1, so the
                // content's download had finished.
                Assert.Equal(new object[] { 1, 1 }, loading.Received.Last(r => (string)r.message == "LoadingCount").args);
                Assert.Equal(1f, loading.Received.Last(r => (string)r.message == "LoadingProgress").args[0]);
                Assert.False(home.activeSelf);
                // Time passes before the check, so the music has had time to stop rather than
                // merely being checked in the same frame.
                AudioScene.Seconds(1.5f);
                Assert.DoesNotContain(music.GetComponentsInChildren<AudioSource>(), s => s.isPlaying);

                // The exercise's scene tells it has loaded, answers once right, and finishes.
                ContentApplication.IsContentFinishedLoading = true;
                // One frame is enough for the loading channel to send LoadingFinished.
                Engine.Frame();
                Assert.Equal("LoadingFinished", loading.Received.Last().message);
                ContentApplication.ReportSuccessful();
                // Message 1 ends the exercise and returns to the screen shown before it.
                Communicator.FindOrCreateChannel("AppSystem").Broadcast(bus.User, 1);
                AppScene.RunUntil("ApplicationRunning");

                Assert.True(home.activeSelf);
                AudioScene.Seconds(1.5f);
                Assert.Contains(music.GetComponentsInChildren<AudioSource>(), s => s.isPlaying);
                ContentStatistics stats = Stats(profile, 1002);
                // One start, one finish and one correct answer, from the single ReportSuccessful
                // call.
                Assert.Equal((1, 1, 1), (stats.StartCount, stats.FinishCount, stats.CorrectCount));
                // Content 1002 counts as completed in course 11 of the selected profile.
                Assert.Contains(1002, ProgressionManager.GetProfileProgression(0L, profile).GetCourseProgression(11).ContentCompleted);

                Communicator.FindOrCreateChannel("AppSystem").Broadcast(bus.User, 0, 1002); // again, and the back key leaves it
                AppScene.RunUntil("ContentPlaybackState");
                Input.SetKeyDown(KeyCode.Escape);
                AppScene.RunUntil("ApplicationRunning");
                Assert.True(home.activeSelf);
            }
        }

        [Fact]
        public void AVideoPlaysFromTheCacheOnTheVideoScenesPlayerATapPausesItAndItsEndExits()
        {
            using (var app = new AppScene())
            {
                AppScene.RunUntil("ApplicationRunning");
                int profile = app.SelectedProfile();
                var scene = new GameObject("Video Playback"); // as application_playback_video's scene holds it
                // The object stays inactive while its components are added, so
                // DefaultVideoPlayback gets its videoPlayer field before Unity calls Awake on
                // activation.
                scene.SetActive(false);
                VideoPlayer player = scene.AddComponent<VideoPlayer>();
                Boot.Add(scene, typeof(DefaultVideoPlayback), ("videoPlayer", player));
                scene.SetActive(true);

                ContentPlaybackRequest.IssueContentPlaybackRequest(1001);
                AppScene.RunUntil("VideoPlaybackState");
                // The player's URL is the cached path of asset file 30, so the video plays from
                // the cache.
                Assert.Equal(ContentApplication.ContentCache.GetAssetFile(Library.Db.GetAssetFileByID(30)), player.url);
                Assert.Equal((true, 75UL), (player.isPlaying, player.frameCount));
                // A press at the screen centre pauses; the release and a second press below
                // resume, so each new press toggles.
                Input.SetMouse(new Vector2(960f, 540f), true);
                Engine.RunFrames(2);
                Assert.False(player.isPlaying);
                Input.SetMouse(new Vector2(960f, 540f), false);
                Engine.Frame();
                Input.SetMouse(new Vector2(960f, 540f), true);
                Engine.RunFrames(2);
                Assert.True(player.isPlaying);

                AppScene.RunUntil("ApplicationRunning"); // three seconds later it has played to its end
                Assert.Equal(1, Stats(profile, 1001).FinishCount);
            }
        }

        [Fact]
        public void AWelveTroBookOpensInTheBookOfItsSceneAndTheBackKeyLeavesIt()
        {
            using (var app = new AppScene())
            {
                AppScene.RunUntil("ApplicationRunning");
                AudioScene.Master(AudioScene.Mixer());
                // The book is created before the request so the playback state finds it when it
                // opens.
                WelveTro.Books.Book book = BookScene.Create(); // as the WelveTro book's scene holds it
                using (var log = new LogCapture())
                {
                    ContentPlaybackRequest.IssueContentPlaybackRequest(1007);
                    AppScene.RunUntil("WelvetroPlaybackState");
                    Assert.True(log.Has("Found book asset: Sun and Moon"));
                }
                // Checked after the log capture ends, since only the "Found book asset" line needs
                // it.
                Assert.Equal(4, BookScene.Pages(book).Length);
                Input.SetKeyDown(KeyCode.Escape);
                AppScene.RunUntil("ApplicationRunning");
            }
        }

        [Fact]
        public void ContentNotCachedIsRefusedOffline()
        {
            using (var app = new AppScene(online: false))
            {
                AppScene.RunUntil("ApplicationRunning");
                ContentPlaybackRequest.IssueContentPlaybackRequest(1002);
                // Content 1002 has never been downloaded and offline it cannot be, so after three
                // frames the app is still in ApplicationRunning with no change pending.
                Engine.RunFrames(3);
                Assert.Equal(("ApplicationRunning", false), (AppScene.State, AppScene.States.StateChangeInProgress));
            }
        }

        [Fact]
        public void TheLoadingScreenShowsProgressUntilDoneAndItsBackButtonLeavesTheContent()
        {
            using (var app = new AppScene())
            {
                AppScene.RunUntil("ApplicationRunning");
                ApplicationUI.LoadingScreen screen = AppScene.LoadingScreen();
                GameObject bar = Boot.Get<GameObject>(screen, "progressBar");
                Text text = Boot.Get<Text>(screen, "progressText");
                // (0, 1) makes the text "Downloading..." and keeps the bar shown; at progress 0.5
                // the pattern width is 590.
                screen.SetText(0, 1);
                screen.SetProgress(0.5f);
                Engine.Frame();
                Assert.Equal(("Downloading...", true, 590f), (text.text, bar.activeSelf, Boot.Get<GameObject>(screen, "progressBarPattern").GetComponent<RectTransform>().sizeDelta.x));
                // (1, 1) hides the bar and sets one of the three texts asserted below.
                screen.SetText(1, 1);
                screen.SetProgress(1f);
                Engine.Frame();
                Assert.False(bar.activeSelf);
                Assert.Contains(text.text, new[] { "Content loading...", "Soon ready to play!", "Are you ready?" });

                ContentPlaybackRequest.IssueContentPlaybackRequest(1002);
                AppScene.RunUntil("ContentPlaybackState");
                Button back = Boot.Get<GameObject>(screen, "backButton").GetComponent<Button>();
                // The back button does nothing before ShowBack; three frames later the app is
                // still playing.
                back.onClick.Invoke(); // not shown yet: nothing happens
                Engine.RunFrames(3);
                Assert.Equal("ContentPlaybackState", AppScene.State);
                screen.ShowBack();
                // After 1.1 s the button's alpha has reached 1, and from then on a click leaves
                // the content.
                AudioScene.Seconds(1.1f);
                Assert.Equal(1f, back.GetComponent<Image>().color.a);
                back.onClick.Invoke();
                AppScene.RunUntil("ApplicationRunning");
            }
        }

        [Fact]
        public void ADownloadableAssetBundleStateLoadsAResourceAssetsSceneBundleWithItsDependencies()
        {
            using (var app = new AppScene())
            {
                AppScene.RunUntil("ApplicationRunning");
                // The running state's id is kept so the test can go back to it after the new
                // state.
                int running = AppScene.States.PeekTopState(), playground = AppScene.States.UserStates.RegisterUserState("Playground");
                // The new state is given the bundle name "playground"; entering it downloads asset
                // files 35 and 40 and loads the Playground scene.
                AppScene.States.RegisterSystemState(playground, new DownloadableAssetBundleState("playground"));
                AppScene.States.ChangeState(playground, true);
                AppScene.RunUntil("Playground");
                Assert.True(SceneManager.GetSceneByName("Playground").isLoaded);
                Assert.All(new[] { 35, 40 }, file => Assert.True(ContentApplication.ContentCache.AssetIsAvailable(Library.Db.GetAssetFileByID(file))));

                // Leaving the state unloads the scene that entering it loaded.
                AppScene.States.ChangeState(running, false);
                AppScene.RunUntil("ApplicationRunning");
                Assert.False(SceneManager.GetSceneByName("Playground").isLoaded);
            }
        }

        [Fact]
        public void TheProgressionLoaderFollowsTheProfileAndTheAccountAndMigratesALegacyProgressionFile()
        {
            using (var app = new AppScene())
            {
                int profile = app.SelectedProfile();
                // Built from the profile id, so it is the legacy file for exactly the profile just
                // selected.
                string legacy = Path.Combine(Application.persistentDataPath, "learningpath.progression", "learningpath.progression.nodes.guest." + profile);
                Directory.CreateDirectory(Path.GetDirectoryName(legacy));
                // Written before RunUntil so the loader finds it during boot, converts it into
                // course 21's progression and a finish in the stats, and deletes it.
                File.WriteAllText(legacy, "{\"progressionData\":[{\"progressionID\":\"stories.picturebooks_0\",\"completedCount\":1}]}");
                AppScene.RunUntil("ApplicationRunning");
                var loader = UnityEngine.Object.FindObjectOfType<ProgressionLoader>();
                // Read each time because the loader replaces its profileProgression when the
                // profile or the account changes.
                ProfileProgression Loaded() { return Boot.Get<ProfileProgression>(loader, "profileProgression"); }
                Assert.Equal((0L, profile), (Loaded().AccountID, Loaded().ProfileID));
                Assert.Contains(1007, Loaded().GetCourseProgression(21).ContentCompleted);
                Assert.Equal(1, Stats(profile, 1007).FinishCount);
                Assert.False(File.Exists(legacy));

                int other = app.SelectedProfile();
                // One frame is enough for the loader to follow the newly selected profile.
                Engine.Frame();
                Assert.Equal(other, Loaded().ProfileID);

                // Turned off so the test's own account call completes on its thread; turned on
                // again so the app's login callback runs in frames, which FramesUntil then drives.
                Configuration.InvokeCallbacksOnMainThread = false; // the test's own calls, answered on their threads
                long account = BackendStandIn.Account(app.Server, "ida@example.com").AccountId;
                Configuration.InvokeCallbacksOnMainThread = true;
                app.Accounts.Manager.Authentication.AuthenticatePassword("ida@example.com", "Pencil-Tree-42", null);
                // After login the loader's progression moves to the account's id and
                // synchronization is on.
                Assert.True(Boot.FramesUntil(() => Loaded().AccountID == account));
                Assert.True(Loaded().IsSynchronizationEnabled);
            }
        }

        [Fact]
        public void AStorybookContentOpensItsBookInTheReaderWithItsFirstTwoPagesThumbnailsAndPanels()
        {
            using (var app = new AppScene())
            using (var log = new LogCapture())
            {
                AppScene.RunUntil("ApplicationRunning");
                ContentPlaybackRequest.IssueContentPlaybackRequest(1100);
                // Waits until the app has loaded the bookResources bundle, so the reader is built
                // without registering its own.
                Assert.True(Boot.FramesUntil(() => AssetBundleManager.GetBundleByID("bookResources") != null));
                ReaderScene reader = ReaderScene.Create(registerBundle: false); // the common book scene's objects
                Assert.True(reader.UI.LoadingPanel.Active);
                reader.Open();
                AppScene.RunUntil("StorybookPlaybackState");

                // Three pages and two hidden objects come from the book asset in that bundle.
                Assert.Equal((3, 2), (reader.Loader.PageCount, reader.Loader.BookAsset.HiddenObjectCount));
                Assert.Equal(new[] { "-", "page1", "page2" }, StorybookReaderTests.Names(reader.Loader));
                Assert.Single(reader.Controllers, c => c.Available);
                // One thumbnail per page, indexed from 0; the label of index 2 reads "3".
                Assert.Equal(new[] { 0, 1, 2 }, Boot.Get<System.Collections.Generic.List<Acronym.UIThumbnail>>(reader.Thumbnails, "thumbnails").Select(t => t.Index));
                Assert.Equal("3", Boot.Get<Text>(Boot.Get<System.Collections.Generic.List<Acronym.UIThumbnail>>(reader.Thumbnails, "thumbnails")[2], "pageNumber").text);
                Assert.Equal((false, true, false), (reader.UI.LoadingPanel.Active, reader.ReadBook.Active, reader.UI.InterstitialLoadPanel.Active));
                // On the first page the previous button is hidden, the next button shown and the
                // page number is "1".
                Assert.Equal((false, true, "1"), (reader.Previous.activeSelf, reader.Next.activeSelf, reader.PageNumber.text));
                Assert.NotNull(reader.Page.GetComponent<RawImage>().texture); // its picture from the bundle's bytes
                Assert.Equal(Acronym.Book.ReadMode.ReadToMe, Acronym.Book.Mode);

                // One page turn brings the count to 2 of 3, which the exit logs; after the exit
                // the bundle is gone.
                reader.ReadBook.NextPage(); // the page read reaches the app's storybook state
                ContentPlaybackRequest.IssueContentExitRequest();
                AppScene.RunUntil("ApplicationRunning");
                Assert.True(log.Has("Player read 2 / 3 pages."));
                Assert.Null(AssetBundleManager.GetBundleByID("bookResources"));
            }
        }
    }
}
