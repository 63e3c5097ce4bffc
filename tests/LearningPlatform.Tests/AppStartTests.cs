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
using UnityEngine;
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
        const System.Reflection.BindingFlags Static = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;
        public readonly AccountScene Accounts = new AccountScene();

        public AppScene(bool online = true)
        {
            Library.Restart();
            Library.Rerun(typeof(ContentDatabaseDownloader));
            typeof(UpdateDatabasesState).GetField("hasRegisteredResourceDatabase", Static).SetValue(null, false);
            ProfileRecords.Clear();
            Session.DefaultSession = null;
            AppStateVariables.BackendAccessAvailable = AppStateVariables.BackendVersionOutdated = AppStateVariables.BackendVersionUnsupported = false;
            AppStateVariables.BackendApplicationVersion = 0;
            typeof(Settings.PersistentSettings).GetField("singletonInstance", Static).SetValue(null, null);
            Boot.App();
            string endpoint = online ? Server.BaseUrl : "http://localhost:" + BackendStandIn.ClosedPort() + "/";
            BootScene.Create(new TextAsset(Resources.Load<TextAsset>("Backend/Development").text.Replace("http://localhost:8640/", endpoint)));
        }

        public Server Server { get { return Accounts.Server; } }

        public static StateMachine States { get { return AppSystem.AppSystem.Application.States; } }

        public static string State { get { return States.UserStates.GetStateName(States.PeekTopState()); } }

        /// <summary>Runs frames until the app has changed to the state.</summary>
        public static void RunUntil(string state)
        {
            Assert.True(Boot.FramesUntil(() => State == state && !States.StateChangeInProgress), "the app is in " + State + ", not " + state);
        }

        /// <summary>A kid's profile in the local store, selected.</summary>
        public int SelectedProfile()
        {
            ProfilesManager store = Accounts.Store;
            int profile = store.Listing.AddProfile();
            store.Selection.SelectProfile(profile);
            return profile;
        }

        /// <summary>A screen as its scene holds it: a BasicScreen showing an object.</summary>
        public static GameObject Screen(string id)
        {
            var content = new GameObject(id + " content");
            Boot.Add(new GameObject(id), "Screens.BasicScreen", ("uniqueScreenID", id), ("screenObject", content));
            return content;
        }

        public void Dispose()
        {
            Accounts.Dispose();
            Configuration.InvokeCallbacksOnMainThread = false;
        }
    }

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
                Assert.False(Session.DefaultSession.IsAccountSession);
                Assert.Equal("Bee Song", Library.Db.GetContentByID(1006).Name); // the backend's newer database
                Assert.Equal(new[] { "Hide", "Show", "Hide" }, log.Texts().Where(t => t.StartsWith("SystemLoadingScreen: ")).Select(t => t.Substring(21)));
                Assert.Equal(1024L * 1024 * 1024, ContentApplication.ContentCache.CacheSizeLimit); // the default: none set
            }

            using (var app = new AppScene(online: false))
            {
                File.WriteAllText(Path.Combine(Application.persistentDataPath, "settings.json"), "{\"cacheStorageLimitBytes\":268435456}");
                AppScene.RunUntil("ApplicationRunning");
                Assert.False(AppStateVariables.BackendAccessAvailable);
                Assert.Null(Session.DefaultSession);
                Assert.Null(Library.Db.GetContentByID(1006));
                Assert.Equal(256L * 1024 * 1024, ContentApplication.ContentCache.CacheSizeLimit);
            }
        }

        [Fact]
        public void TheNetworkStatusFollowsTheBackendGoingAwayAndComingBack()
        {
            using (var app = new AppScene())
            {
                AppScene.RunUntil("ApplicationRunning");
                int port = app.Server.Port;
                app.Server.Dispose();
                Engine.RunFrames((int)(60 / Engine.FrameTime)); // checked again a minute after the last answer
                Assert.True(Boot.FramesUntil(() => !AppStateVariables.BackendAccessAvailable));

                using (var again = new Server())
                {
                    again.Start(port);
                    Engine.RunFrames((int)(10 / Engine.FrameTime)); // and every ten seconds while it is away
                    Assert.True(Boot.FramesUntil(() => AppStateVariables.BackendAccessAvailable));
                }
            }
        }

        [Fact]
        public void AVersionTheBackendNoLongerSupportsGetsNoSessionAndOneOlderThanItsLatestIsOutdated()
        {
            using (var app = new AppScene())
            {
                lock (app.Server.State) app.Server.State.Settings["apps"][0]["minVersion"] = 2;
                AppScene.RunUntil("ApplicationRunning");
                Assert.True(AppStateVariables.BackendVersionUnsupported);
                Assert.Null(Session.DefaultSession);
                Assert.Null(Library.Db.GetContentByID(1006));
            }

            using (var app = new AppScene())
            {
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
                var music = (MusicPlayer)Boot.Add(new GameObject("Music Player"), typeof(MusicPlayer), ("channel", "Music"), ("playlist", AudioScene.Playlist(AudioScene.Clip("A", 60f))));
                GameObject home = AppScene.Screen("screen_HomeMenu");
                AppScene.Screen("screen_ContentPlayback");
                ScreenManager.Global.SetActiveScreen("screen_HomeMenu");
                Content trace = Library.Db.GetContentByID(1002);
                LearningPathContentInformation.SetRecentlyStartedContent(trace); // played from the map's content panel

                Communicator.FindOrCreateChannel("AppSystem").Broadcast(bus.User, 0, 1002);
                AppScene.RunUntil("ContentPlaybackState");
                Assert.All(trace.GetAssetFiles(), file => Assert.True(ContentApplication.ContentCache.AssetIsAvailable(file)));
                Assert.Equal(new object[] { 1, 1 }, loading.Received.Last(r => (string)r.message == "LoadingCount").args);
                Assert.Equal(1f, loading.Received.Last(r => (string)r.message == "LoadingProgress").args[0]);
                Assert.False(home.activeSelf);
                AudioScene.Seconds(1.5f);
                Assert.DoesNotContain(music.GetComponentsInChildren<AudioSource>(), s => s.isPlaying);

                // The exercise's scene tells it has loaded, answers once right, and finishes.
                ContentApplication.IsContentFinishedLoading = true;
                Engine.Frame();
                Assert.Equal("LoadingFinished", loading.Received.Last().message);
                ContentApplication.ReportSuccessful();
                Communicator.FindOrCreateChannel("AppSystem").Broadcast(bus.User, 1);
                AppScene.RunUntil("ApplicationRunning");

                Assert.True(home.activeSelf);
                AudioScene.Seconds(1.5f);
                Assert.Contains(music.GetComponentsInChildren<AudioSource>(), s => s.isPlaying);
                ContentStatistics stats = Stats(profile, 1002);
                Assert.Equal((1, 1, 1), (stats.StartCount, stats.FinishCount, stats.CorrectCount));
                Assert.Contains(1002, ProgressionManager.GetProfileProgression(0L, profile).GetCourseProgression(11).ContentCompleted);
            }
        }
    }
}
