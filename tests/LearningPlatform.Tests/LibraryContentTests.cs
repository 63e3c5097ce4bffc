/*
 * Tests how the library content runtime loads its content database from disk, replaces it with the
 * bundled or a downloaded copy, checks the backend for a newer one, and downloads asset files into
 * its cache. Library restarts the runtime between and within tests: it resets Boot, optionally
 * wipes the database copies and content cache on disk, and reruns ContentApplication's static
 * constructor so its static state starts over. LogCapture listens to the engine log so tests can
 * check for, or wait on, the messages the runtime writes. The update and cache test classes start
 * a backend server for each test and, in Dispose, clear the default session, stop the server and
 * restart the library.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BackendAPI;
using LibraryContent;
using LibraryContent.Database;
using UnityEngine;
using Xunit;
using Server = BackendServer.Server;

namespace LearningPlatform.Tests
{
    /// <summary>The library content runtime as the app starts it: ContentApplication's first use, its files on disk.</summary>
    static class Library
    {
        /// <summary>
        /// The database file the backend serves; unlike the bundled one, it contains content 1006
        /// ("Bee Song"), as the tests rely on.
        /// </summary>
        public static string ServedDatabase { get { return Path.Combine(AppContext.BaseDirectory, "assets", "900", "2", "shared", "contentdb.data"); } }

        public static ContentDatabase Db { get { return ContentApplication.ContentDatabase; } }

        /// <summary>Starts the library anew as the app's first use of ContentApplication does, by default with nothing kept on disk.</summary>
        public static void Restart(bool clean = true)
        {
            // Boot.Fresh comes first; the persistent data folder is then created, because the file
            // deletion below lists it.
            Boot.Fresh();
            Directory.CreateDirectory(Application.persistentDataPath);
            if (clean)
            {
                // Removes only the contentdb-*.data copies and the Cache/Content folder with
                // everything in it, so the bundled database is copied anew and no asset counts as
                // cached.
                foreach (string file in Directory.GetFiles(Application.persistentDataPath, "contentdb-*.data")) File.Delete(file);
                string cache = Path.Combine(Application.persistentDataPath, "Cache", "Content");
                if (Directory.Exists(cache)) Directory.Delete(cache, true);
            }
            // Rerunning the static constructor makes ContentApplication load its database and
            // build its parts again, as on first use.
            Rerun(typeof(ContentApplication));
        }

        /// <summary>Runs a static class's constructor again (reflection runs it only once): its state as at the app's start.</summary>
        public static unsafe void Rerun(Type type)
        {
            ((delegate*<void>)type.TypeInitializer.MethodHandle.GetFunctionPointer())();
        }

        /// <summary>Starts the library with its cache and an API key session on the backend stand-in.</summary>
        public static void Online()
        {
            // The cache storage is initialised after the restart, and a key session is set for the
            // download calls that follow.
            Restart();
            ContentApplication.ContentCache.InitializeStorage();
            Session.DefaultSession = BackendStandIn.KeySession();
        }
    }

    /// <summary>Collects the engine log, from any thread.</summary>
    sealed class LogCapture : IDisposable
    {
        /// <summary>
        /// Keeps each message's type and text; the stack trace is dropped.
        /// </summary>
        readonly List<(LogType type, string text)> lines = new List<(LogType, string)>();

        public LogCapture()
        {
            // Subscribed for as long as the capture lives; Dispose has to run, or the handler
            // stays attached.
            Application.logMessageReceived += OnLog;
        }

        /// <summary>The errors logged while the action runs.</summary>
        public static string[] Errors(Action run)
        {
            using (var log = new LogCapture())
            {
                run();
                // Read inside the using block, before Dispose unsubscribes.
                return log.Texts(LogType.Error);
            }
        }

        void OnLog(string condition, string stackTrace, LogType type)
        {
            // Log messages can arrive from other threads than the test's, so every access to the
            // list takes this lock.
            lock (lines) lines.Add((type, condition));
        }

        public bool Has(string text)
        {
            // A substring match, so a test can pass just the start of a message that goes on with
            // error details.
            lock (lines) return lines.Any(l => l.text.Contains(text));
        }

        /// <summary>The texts logged, of the type if one is given.</summary>
        public string[] Texts(LogType? type = null)
        {
            // A null type returns every text logged.
            lock (lines) return lines.Where(l => type == null || l.type == type).Select(l => l.text).ToArray();
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
        }
    }

    [Collection("Engine")]
    public class LibraryDatabaseTests
    {
        [Fact]
        public void DatabaseLoadsOnFirstUseWithItsTreeLookupsAndFileVersions()
        {
            Library.Restart();
            ContentDatabase db = Library.Db;

            Assert.False(db.FailedToLoad);
            // The loaded copy lives in persistent data as contentdb-3.data and matches the bundled
            // database byte for byte.
            Assert.Equal(Path.Combine(Application.persistentDataPath, "contentdb-3.data"), db.DatabasePath);
            Assert.Equal(File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "contentdb.data")), File.ReadAllBytes(db.DatabasePath));
            Subject reading = db.GetSubjectByID(1);
            Assert.Equal(new[] { "Letters", "Numbers" }, reading.Courses.Select(c => c.Name));
            Course letters = db.GetCourseByLegacyID("letters-v1");
            // Lookups by legacy ID and by numeric ID return the same Course instance.
            Assert.Same(db.GetCourseByID(11), letters);
            Assert.Same(reading, letters.Parent);
            Assert.Equal(new[] { "Vowels", "Consonants" }, letters.LearningPaths.Select(p => p.Name));
            LibraryContent.Database.LearningPath vowels = db.GetLearningPathByID(101);
            // Vowels is the first learning path of Letters: index 0, number 1.
            Assert.Equal((0, 1, letters), (vowels.Index, vowels.Number, vowels.Parent));
            Assert.Equal(new[] { "Apple Song|Trace A", "The Ant" }, vowels.Nodes.Select(n => string.Join("|", n.Contents.Select(c => c.Name))));
            Content trace = db.GetContentByID(1002);
            Assert.Same(vowels, trace.Parent);
            Assert.Equal((ActivityMediaSubType.Trace, "Tracing"), (trace.ActivityMediaSubType, trace.TypeName));
            Assert.Equal(new object[] { "A", 3, true }, trace.Parameters.Select(p => p.Value));
            Assert.Equal(new[] { "scenery" }, db.GetResourceAssetByID("forest").Dependencies);
            Assert.Same(db.GetAssetFileByID(40), db.GetResourceAssetByID("forest").GetFile());
            Assert.Same(db.GetAssetFileByID(31), db.GetAssetFileByName("TRACE_A.JSON"));

            // Each file's version is the highest for compatibility version 3 on this platform (standalone), shared
            // files also from the versions for every compatibility version (0).
            Assert.Equal(new[] { 1, 1, 1, 2, 2, 4, 1, 1, 1, 1, 1, 1, 1, 1, 1 }, db.GetAllAssetFiles().Select(f => f.Version));
            // The database's CRC and size for asset file 30 match the standalone build of the song
            // file served by the backend.
            byte[] song = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "assets", "30", "2", "standalone", "apple_song.mp4"));
            Assert.Equal((Utils.CRC.ComputeCRC32(song), (long)song.Length), (db.GetAssetFileByID(30).CRC, db.GetAssetFileByID(30).Size));
        }

        [Fact]
        public void BundledDatabaseReplacesOnlyAnOlderCopyAndABrokenOrMissingOneLeavesAnEmptyDatabase()
        {
            // An empty folder, later used as the streaming assets folder; it is deleted in
            // finally.
            string folder = ResourceScene.TempFolder("library-streaming");
            try
            {
                Library.Restart();
                string path = ContentDatabase.DownloadedDatabasePath, old = Path.Combine(Application.persistentDataPath, "contentdb-2.data");
                // A database copy for another compatibility version, which the next start is
                // expected to delete.
                File.WriteAllText(old, "a database of another compatibility version");
                File.Copy(Library.ServedDatabase, path, true);
                // Stamped with the current time, the downloaded copy is newer than the build.
                File.SetLastWriteTimeUtc(path, DateTime.UtcNow);
                Library.Restart(false);
                Assert.Equal("Bee Song", Library.Db.GetContentByID(1006).Name); // newer than the build: kept
                Assert.False(File.Exists(old));

                // Now one day older than the build date, so the next start replaces it with the
                // bundled database.
                File.SetLastWriteTimeUtc(path, ContentBuildInfo.BuildDate.ToUniversalTime().AddDays(-1));
                Library.Restart(false);
                Assert.Null(Library.Db.GetContentByID(1006)); // older than the build: the bundled one replaced it

                using (var log = new LogCapture())
                {
                    // A file that does not parse: the database loads as failed and empty.
                    File.WriteAllText(path, "not a database");
                    Library.Restart(false);
                    Assert.True(Library.Db.FailedToLoad);
                    Assert.Empty(Library.Db.GetAllContents());
                    Assert.True(log.Has("[ContentDatabase] The database could not be loaded correctly."));

                    // Points streaming assets at the empty folder, and the clean restart removes
                    // the downloaded copy, so no database exists anywhere: the result is empty but
                    // not failed.
                    Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", folder);
                    Library.Restart();
                    Assert.False(Library.Db.FailedToLoad);
                    Assert.Empty(Library.Db.GetAllSubjects());
                    Assert.True(log.Has("Unable to find a bundled content database at: " + Path.Combine(folder, "contentdb.data")));
                    Assert.True(log.Has("There was no content database bundled with this application, and none had been downloaded."));
                }
            }
            finally
            {
                // Clears the variable, deletes the folder and restarts clean, so later tests use
                // the normal bundled database again.
                Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", null);
                Directory.Delete(folder, true);
                Library.Restart();
            }
        }
    }

    [Collection("Engine")]
    public class LibraryUpdateTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test runs against its own server.
        /// </summary>
        readonly Server server = BackendStandIn.Start();

        public void Dispose()
        {
            Session.DefaultSession = null;
            server.Dispose();
            Library.Restart();
        }

        /// <summary>Checks for updates, as the app does at each start, and waits for the outcome that the log names.</summary>
        void CheckForUpdates(LogCapture log, string outcome)
        {
            // Resets the downloader's static state; the URL is set after the rerun, so the rerun
            // cannot overwrite it.
            Library.Rerun(typeof(ContentDatabaseDownloader));
            ContentDatabaseDownloader.DatabaseIndexUrl = server.BaseUrl + "content_db.index";
            ContentDatabaseDownloader.CheckForUpdates();
            // Waits until the named outcome appears anywhere in the log.
            BackendStandIn.Until(() => log.Has(outcome));
        }

        [Fact]
        public void CheckForUpdatesDownloadsTheDatabaseWhoseHashDiffersAndReplacesIt()
        {
            Library.Online();
            using (var log = new LogCapture())
            {
                CheckForUpdates(log, "Successfully downloaded and replaced the content database.");
                Assert.True(log.Has("The content database needs to be updated."));
                Assert.Equal("Bee Song", Library.Db.GetContentByID(1006).Name);
                Assert.Equal(ContentDatabase.DownloadedDatabasePath, Library.Db.DatabasePath);
                Assert.Equal(File.ReadAllBytes(Library.ServedDatabase), File.ReadAllBytes(Library.Db.DatabasePath));

                // The app's next start checks again, from a script this time: the node waits for the check.
                Library.Rerun(typeof(ContentDatabaseDownloader));
                ContentDatabaseDownloader.DatabaseIndexUrl = server.BaseUrl + "content_db.index";
                CalmScene.AddScreen("screen_A");
                // A check node followed by a record node: "checked" appears in RecordAction.Values
                // only after the chain has moved past the check.
                new NodeChain().Node("check", "ContentDatabaseDownloaderCallCheckForUpdates").Node("checked", typeof(RecordAction).FullName, "value", "checked").Run();
                BackendStandIn.Until(() => log.Has("The content database is up to date."));
                Engine.RunFrames(2);
                Assert.Equal(new object[] { "checked" }, RecordAction.Values);
            }
        }

        [Fact]
        public void UpdateNeedsTheIndexASessionAndADatabaseThatLoads()
        {
            Library.Restart();
            using (var log = new LogCapture())
            {
                // Restart leaves no default session, so the check stops with the session message.
                CheckForUpdates(log, "The content database could not be updated without a Backend session.");

                // A port with nothing listening, so downloading the index fails.
                ContentDatabaseDownloader.DatabaseIndexUrl = "http://localhost:" + BackendStandIn.ClosedPort() + "/content_db.index";
                ContentDatabaseDownloader.CheckForUpdates();
                BackendStandIn.Until(() => log.Has("Failed to download content database index due to error: "));

                Session.DefaultSession = BackendStandIn.KeySession();
                string temporary = Path.Combine(Application.temporaryCachePath, "content_db_update.tmp");
                Directory.CreateDirectory(Application.temporaryCachePath);
                File.WriteAllText(temporary, "a broken download");
                // Calls the private static ValidateContentDatabase on a broken download; it
                // returns false, and the database already loaded stays in use.
                Assert.False((bool)typeof(ContentDatabaseDownloader).GetMethod("ValidateContentDatabase", Boot.Fields | System.Reflection.BindingFlags.Static)
                    .Invoke(null, new object[] { "content", temporary, ContentDatabase.DownloadedDatabasePath }));
                Assert.True(log.Has("The updated content database failed to load. Still using the previous version of the database."));
                Assert.Equal("Apple Song", Library.Db.GetContentByID(1001).Name);
            }
        }
    }

    [Collection("Engine")]
    public class LibraryCacheTests : IDisposable
    {
        readonly Server server = BackendStandIn.Start();

        public void Dispose()
        {
            Session.DefaultSession = null;
            server.Dispose();
            Library.Restart();
        }

        static void Download(Content content)
        {
            Configuration.InvokeCallbacksOnMainThread = true; // as the app's BackendCallbacksInvoker sets it: finished files go into the cache one at a time
            ContentAssetFileDownloader.DownloadContentRequest request = ContentApplication.AssetDownloader.DownloadContentAssets(content);
            // Waits on the main thread, where the callbacks now run, until the request is done.
            BackendStandIn.UntilOnMainThread(() => request.IsDone);
            Configuration.InvokeCallbacksOnMainThread = false;
            // ErrorID becomes the assertion message when the download fails.
            Assert.True(request.IsSuccessful, request.ErrorID);
        }

        [Fact]
        public void AssetFilesDownloadIntoTheLruCacheWithItsIndexAndBundledFilesCountAsCached()
        {
            Library.Online();
            ContentCache cache = ContentApplication.ContentCache;
            AssetFile reading = Library.Db.GetAssetFileByID(10), song = Library.Db.GetAssetFileByID(30), trace = Library.Db.GetAssetFileByID(31), ant = Library.Db.GetAssetFileByID(32);
            Assert.True(cache.AssetIsAvailable(reading));
            // A bundled asset file is served straight from streaming assets and counts as
            // available without any download.
            Assert.Equal(Path.Combine(Application.streamingAssetsPath, "BundledAssetFiles", "10_1.data"), cache.GetAssetFile(reading));
            Assert.False(cache.AssetIsAvailable(song));

            Download(Library.Db.GetContentByID(1001)); // the standalone build of the video
            Download(Library.Db.GetContentByID(1002));
            Download(Library.Db.GetContentByID(1003));
            Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "assets", "30", "2", "standalone", "apple_song.mp4")), File.ReadAllBytes(cache.GetAssetFile(song)));
            Assert.True(ContentApplication.AssetDownloader.IsAssetDownloaded(ant));
            // Once finished, the downloads leave nothing behind in the temporary Downloads folder.
            Assert.Empty(Directory.GetFiles(Path.Combine(Application.temporaryCachePath, "Downloads")));

            // The index is kept: a new start finds the files cached.
            Library.Restart(false);
            // A new cache instance after the restart; InitializeStorage reads the kept index, so
            // the downloaded files count as available again.
            cache = ContentApplication.ContentCache;
            cache.InitializeStorage();
            Assert.True(cache.AssetIsAvailable(song) && cache.AssetIsAvailable(trace) && cache.AssetIsAvailable(ant));

            // Past the size limit the least recently used files go first: the song was just used.
            cache.GetAssetFile(song, true);
            // A limit of song.Size + 10 leaves room for the song alone, so trace and ant, used
            // less recently, are evicted.
            cache.CacheSizeLimit = song.Size + 10;
            Assert.Equal((true, false, false), (cache.AssetIsAvailable(song), cache.AssetIsAvailable(trace), cache.AssetIsAvailable(ant)));
            Assert.True(cache.AssetIsAvailable(reading)); // bundled: never evicted
        }

        [Fact]
        public void DownloadsRunTenAtOnceReportTheirErrorsAndNeedASession()
        {
            Library.Online();
            ContentAssetFileDownloader downloader = ContentApplication.AssetDownloader;
            var errors = new List<string>();
            // The downloader's private lock object; holding it keeps finished downloads from
            // completing, so the counts below stay fixed.
            object sync = Boot.Get<object>(downloader, "syncObj");
            lock (sync) // finished downloads wait for it: what runs at once can be counted
            {
                for (int i = 0; i < 12; i++)
                {
                    // Twelve requests for asset IDs 700 to 711, none of which the server has.
                    downloader.DownloadAsset(new AssetFile(700 + i, "missing" + i + ".png", false, AssetType.Image), (file, success, error) => { lock (errors) errors.Add(success ? "ok" : error); });
                }
                // Ten requests run at once and the other two wait in the queue.
                Assert.Equal((10, 2), (downloader.OngoingDownloadCount, downloader.QueuedDownloadCount));
            }
            // Waits outside the lock, which the downloads need in order to finish.
            BackendStandIn.Until(() => { lock (errors) return errors.Count == 12; });
            Assert.All(errors, e => Assert.Equal("ASSET_FILE_NOT_FOUND", e));
            // Once all twelve have failed, nothing is counted as downloading.
            Assert.Equal(0, downloader.TotalDownloadCount);

            Session.DefaultSession = null;
            string noSession = null;
            downloader.DownloadAsset(Library.Db.GetAssetFileByID(11), (file, success, error) => noSession = success ? "ok" : error);
            // Asserted right after the call, so without a session the callback has already run
            // with NO_SESSION before DownloadAsset returns.
            Assert.Equal("NO_SESSION", noSession);
        }

        [Fact]
        public void CacheRefusesAFileWhoseCrcDiffers()
        {
            Library.Restart();
            ContentCache cache = ContentApplication.ContentCache;
            cache.InitializeStorage();
            AssetFile trace = Library.Db.GetAssetFileByID(31);
            byte[] data = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "assets", "31", "2", "shared", "trace_a.json"));
            byte[] tampered = (byte[])data.Clone();
            // Flipping the lowest bit of the first byte changes the data's CRC, so it no longer
            // matches the database's value.
            tampered[0] ^= 1;

            // The changed bytes are refused and nothing is cached; the unchanged bytes are then
            // accepted and stored as they are.
            Assert.False(cache.AddAssetFile(trace, tampered, true));
            Assert.False(cache.AssetIsAvailable(trace));
            Assert.True(cache.AddAssetFile(trace, data, true));
            Assert.Equal(data, File.ReadAllBytes(cache.GetAssetFile(trace)));
        }
    }
}
