using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BackendAPI;
using LibraryContent;
using LibraryContent.Database;
using LibraryContent.Dependencies;
using LibraryContent.ResourceExtension;
using ResourceManager;
using ResourceManager.Components;
using ResourceManager.Rules;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Xunit;
using Server = BackendServer.Server;

namespace LearningPlatform.Tests
{
    /// <summary>Test-only host of content: the reports and queries it got.</summary>
    sealed class TestContentHost : IContentApplication, IContentControl, IContentAnalytics, IExaminationResults
    {
        /// <summary>
        /// Every report and start call appends one short string here. Queries such as
        /// GetLocalizatedText, GetContentType and the download status return values without
        /// recording anything.
        /// </summary>
        public readonly List<string> Calls = new List<string>();

        /// <summary>
        /// This stays false even after ShowOverlay, so the host does not track overlay state.
        /// </summary>
        public bool IsOverlayShown { get { return false; } }
        public bool IsContentFinishedLoading { get; set; }
        /// <summary>
        /// ThreePages differs from the TwoPages the facade answers with no host, so a test can tell
        /// which side replied.
        /// </summary>
        public BookPageLoadTypes BookPageLoadType { get; set; } = BookPageLoadTypes.ThreePages;
        public IContentUserDataStore ContentUserDataStore { get; set; }
        public bool ShowOverlay() { Calls.Add("show"); return true; }
        public bool HideOverlay() { Calls.Add("hide"); return true; }
        /// <summary>
        /// For "a.txt" this gives "/content/a.txt", which cannot be confused with the
        /// Application.persistentDataPath fallback used when no host is set.
        /// </summary>
        public string GetPersistentDataPath(string filePath) { return "/content/" + filePath; }
        public void ReportRestart() { Calls.Add("restart"); }
        public void ReportFinished() { Calls.Add("finished"); }
        /// <summary>
        /// For (2, 4) this records "progress 2/4".
        /// </summary>
        public void ReportProgress(int progress, int maxProgress) { Calls.Add("progress " + progress + "/" + maxProgress); }
        public void ReportPerformance(float performance) { Calls.Add("performance " + performance); }
        public void ReportSuccessful() { Calls.Add("successful"); }
        public void ReportFailure() { Calls.Add("failure"); }
        /// <summary>
        /// Upper-casing the key turns "title" into "TITLE", while the facade alone answers
        /// "{title}".
        /// </summary>
        public string GetLocalizatedText(string key) { return key.ToUpperInvariant(); }
        public string GetContentType(string contentKey) { return "type of " + contentKey; }

        /// <summary>
        /// The status is fixed for any key: not downloaded, downloading, and progress 0.25.
        /// </summary>
        public void GetContentDownloadStatus(string contentKey, out bool downloaded, out bool downloading, out float progress)
        {
            downloaded = false;
            downloading = true;
            progress = 0.25f;
        }

        public bool StartContentWithKey(string contentKey) { Calls.Add("start " + contentKey); return true; }
        /// <summary>
        /// The context is joined through its string form, so ("q2", "ant") records "incorrect q2
        /// ant".
        /// </summary>
        public void ReportCorrectInteraction(string id, object context) { Calls.Add("correct " + id + " " + context); }
        public void ReportIncorrectInteraction(string id, object context) { Calls.Add("incorrect " + id + " " + context); }
        public void ReportAnswer(string questionID, int answerID) { Calls.Add("answer " + questionID + "=" + answerID); }
        /// <summary>
        /// Questions and answers are joined separately, so q1,q2 with 3,1 records "answers
        /// q1,q2=3,1".
        /// </summary>
        public void ReportAnswers(string[] questions, int[] answers) { Calls.Add("answers " + string.Join(",", questions) + "=" + string.Join(",", answers)); }

        /// <summary>
        /// Registers this instance with all four facades; facade calls made before Set never reach
        /// Calls. Unset is static because it clears the facades whatever host was set.
        /// </summary>
        public void Set()
        {
            ContentApplication.SetImplementation(this);
            ContentApplication.SetContentControl(this);
            ContentAnalytics.SetAnalytics(this);
            ExaminationResults.SetExaminationResults(this);
        }

        public static void Unset()
        {
            ContentApplication.SetImplementation(null);
            ContentApplication.SetContentControl(null);
            ContentAnalytics.SetAnalytics(null);
            ExaminationResults.SetExaminationResults(null);
        }
    }

    /// <summary>A content app's evaluator: a minigame needs the song and the trace file.</summary>
    [ContentDependencyEvaluator(MediaType = MediaType.Minigame)]
    sealed class TestMinigameDependencies : IContentDependencyEvaluator
    {
        /// <summary>
        /// Content 1001 and asset file 31 are looked up through the live ContentDatabase. In the
        /// dependency test, 31 is expected last among minigame 1005's asset files, after 30 and 40.
        /// </summary>
        public Content[] GetContentDependencies(Content content) { return new[] { ContentApplication.ContentDatabase.GetContentByID(1001) }; }
        public ResourceAsset[] GetResourceDependencies(Content content) { return null; }
        public AssetFile[] GetExtraAssetFileDependencies(Content content) { return new[] { ContentApplication.ContentDatabase.GetAssetFileByID(31) }; }
    }

    /// <summary>A content app's resource evaluator: a minigame shows the trees.</summary>
    [ContentResourceDependencyEvaluator(MediaType = MediaType.Minigame)]
    sealed class TestMinigameResources : IContentResourceDependencyEvaluator
    {
        public ResourceRuleDependency[] GetResourceRuleDependencies(Content content)
        {
            // A single rule asks for Sprite resources whose name contains "tree".
            return new[] { new ResourceRuleDependency(typeof(Sprite), ResourceScene.Rule(ResourceRuleTypes.NameContains, "tree")) };
        }
    }

    [Collection("Engine")]
    public class LibraryApplicationTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh server, stopped in
        /// Dispose.
        /// </summary>
        readonly Server server = BackendStandIn.Start();

        /// <summary>
        /// The facades and default session are cleared before the server stops and the library
        /// restarts, so no host or session carries over into the next test.
        /// </summary>
        public void Dispose()
        {
            TestContentHost.Unset();
            Session.DefaultSession = null;
            server.Dispose();
            Library.Restart();
        }

        /// <summary>
        /// Each sprite is 1x1 and named, so the icon assertions can identify which default or
        /// override was picked by name alone.
        /// </summary>
        static Sprite Blank(string name)
        {
            var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        [Fact]
        public void IconsLoadFromTheCacheIntoCountedSpritesWithDefaultsFromCurriculumDefaultIcons()
        {
            // Going online lets the icon for course 11 download later in the test.
            Library.Online();
            // Sets the course and content defaults and three overrides: by media type, by activity
            // subtype, and by media type plus subtype.
            Boot.Add(new GameObject("Library"), typeof(CurriculumDefaultIcons), ("defaultCourseIcon", Blank("course")), ("defaultContentIcon", Blank("content")),
                ("overrideDefaultContentIcons", new[] { new CurriculumDefaultIcons.ContentIconOverride(MediaType.Storybook, Blank("book")),
                    new CurriculumDefaultIcons.ContentIconOverride(ActivityMediaSubType.Trace, Blank("trace")),
                    new CurriculumDefaultIcons.ContentIconOverride(MediaType.Storybook, MediaSubType.Welvetro, Blank("picture book")) }));
            IconManager icons = ContentApplication.IconManager;
            ContentDatabase db = Library.Db;

            bool isDefault;
            // Subject 1's icon comes bundled with the app, so it is not a default. This is its
            // first use.
            Sprite reading = icons.GetIconSync(db.GetSubjectByID(1), out isDefault); // bundled with the app
            Assert.False(isDefault);
            Assert.Equal(("icon_10", 4, 4), (reading.name, reading.texture.width, reading.texture.height));
            Assert.Equal(new Color32(40, 90, 200, 255), reading.texture.GetPixels32()[0]);
            // A second request returns the same sprite and is a second use of it.
            Assert.Same(reading, icons.GetIconSync(db.GetSubjectByID(1)));

            // Course 12 has no icon of its own, so it gets the "course" default and isDefault is
            // true.
            Assert.Equal("course", icons.GetIconSync(db.GetCourseByID(12), out isDefault).name);
            Assert.True(isDefault);
            // Content 1003 and 1007 are expected to differ: 1007 takes the override that names
            // both media type and subtype. 1004 matches no override and gets the "content"
            // default.
            Assert.Equal(new[] { "trace", "book", "content", "picture book" }, new[] { 1002, 1003, 1004, 1007 }.Select(id => icons.GetIconSync(db.GetContentByID(id)).name));

            Sprite letters = null;
            // GetIconAsync returns true and calls back later, once the download finishes; Until
            // waits for that callback.
            Assert.True(icons.GetIconAsync(db.GetCourseByID(11), (course, sprite, byDefault) => letters = sprite)); // downloaded first
            BackendStandIn.Until(() => letters != null);
            Assert.Equal(("icon_11", 4, 2), (letters.name, letters.texture.width, letters.texture.height));
            // Only subject 1 and course 11 count as loaded; the default sprites are not included.
            Assert.Equal(2, icons.LoadedIconCount);

            // Subject 1 was taken twice, so the first unload leaves it loaded.
            icons.UnloadIcon(db.GetSubjectByID(1));
            Assert.Equal(2, icons.LoadedIconCount); // still used once
            icons.UnloadIcon(db.GetSubjectByID(1));
            Assert.Equal(1, icons.LoadedIconCount);
            // Unity destroys objects at the end of a frame; after that, the destroyed sprite
            // compares equal to null.
            Engine.Frame();
            Assert.True(reading == null); // destroyed with its last use
        }

        [Fact]
        public void ContentApplicationReportsReachTheHostAndDoNothingWithoutOne()
        {
            // With no host set, each facade call falls back to its own behaviour.
            Library.Restart();
            using (var log = new LogCapture())
            {
                // Without a host, reports are only logged. The logged analytics call lists the
                // context before the id.
                ContentApplication.ReportProgress(1, 4);
                ContentAnalytics.ReportCorrectInteraction("q1", "apple");
                Assert.True(log.Has("ContentApplication.ReportProgress(1, 4)"));
                Assert.True(log.Has("ContentAnalytics.ReportCorrectInteraction(apple, q1)"));
            }
            bool downloaded, downloading;
            float progress;
            ContentApplication.GetContentDownloadStatus("song", out downloaded, out downloading, out progress);
            // These fallbacks are compared in order: ShowOverlay false, IsOverlayShown true,
            // TwoPages, the key in braces, an empty type, start refused, not downloading, and no
            // user data store.
            Assert.Equal((false, true, BookPageLoadTypes.TwoPages, "{title}", "", false, false, false),
                (ContentApplication.ShowOverlay(), ContentApplication.IsOverlayShown, ContentApplication.BookPageLoadType, ContentApplication.GetLocalizatedText("title"),
                 ContentApplication.GetContentType("song"), ContentApplication.StartContentWithKey("song"), downloading, ContentApplication.ContentUserDataStore != null));
            Assert.Equal(Path.Combine(Application.persistentDataPath, "a.txt"), ContentApplication.GetPersistentDataPath("a.txt"));

            var host = new TestContentHost();
            // From here on, every facade call goes to the host.
            host.Set();
            ContentApplication.ShowOverlay();
            ContentApplication.ReportProgress(2, 4);
            ContentApplication.ReportPerformance(1.5f);
            ContentApplication.ReportSuccessful();
            ContentApplication.StartContentWithKey("song");
            ContentAnalytics.ReportIncorrectInteraction("q2", "ant");
            ExaminationResults.ReportAnswers(new[] { "q1", "q2" }, new[] { 3, 1 });
            // Neither this setter nor the status query below adds an entry to Calls.
            ContentApplication.IsContentFinishedLoading = true;
            ContentApplication.GetContentDownloadStatus("song", out downloaded, out downloading, out progress);
            Assert.Equal(new[] { "show", "progress 2/4", "performance 1", "successful", "start song", "incorrect q2 ant", "answers q1,q2=3,1" }, host.Calls);
            // Each of these values comes from the host, including the 0.25 progress its status
            // query fixes.
            Assert.Equal((true, BookPageLoadTypes.ThreePages, "TITLE", "/content/a.txt", "type of song", 0.25f),
                (ContentApplication.IsContentFinishedLoading, ContentApplication.BookPageLoadType, ContentApplication.GetLocalizatedText("title"),
                 ContentApplication.GetPersistentDataPath("a.txt"), ContentApplication.GetContentType("song"), progress));
        }

        [Fact]
        public void PlaybackAndExitRequestsCarryTheContentsStartupParameters()
        {
            Library.Restart();
            var played = new List<Content>();
            int exits = 0;
            // The delegates are kept in locals so the finally block can remove exactly these
            // handlers from the static events.
            ContentPlaybackRequest.ContentPlaybackRequestCallback onPlay = played.Add;
            ContentPlaybackRequest.ContentExitRequestCallback onExit = () => exits++;
            ContentPlaybackRequest.OnContentPlaybackRequest += onPlay;
            ContentPlaybackRequest.OnContentExitRequest += onExit;
            try
            {
                ContentStartupParameters parameters = ContentApplication.ContentStartupParameters;
                // An entry added before a playback request. After request 1002, it is no longer
                // among the parameters.
                parameters.AddStartupParameter(new GenericStartupParameter<int>("left", 1), false);
                // Requesting by ID 1002 passes the content named "Trace A" to the playback
                // handler.
                ContentPlaybackRequest.IssueContentPlaybackRequest(1002);
                Assert.Equal(new[] { "Trace A" }, played.Select(c => c.Name));
                Assert.Equal(new[] { "letter=A", "strokes=3", "guided=True", "path=1", "course=letters" },
                    parameters.GetAllStartupParameters().Select(p => p.Key + "=" + p.GetRawValue()));
                // Single also checks that exactly one "strokes" parameter exists.
                Assert.Equal(3, parameters.GetStartupParameters("strokes").Single().GetIntValue());

                ContentPlaybackRequest.IssueContentPlaybackRequest(Library.Db.GetContentByID(1003), false); // kept, and the path replaced
                Assert.Equal(new[] { 1, 2, 3, 4 }, parameters.GetStartupParameters("pages").Single().GetIntArrayValue());
                // The earlier keys stay, "pages" is added, and "path" now follows it before
                // "course".
                Assert.Equal(new[] { "letter", "strokes", "guided", "pages", "path", "course" }, parameters.GetAllStartupParameters().Select(p => p.Key));
                // Each exit request raises the exit event once.
                ContentPlaybackRequest.IssueContentExitRequest();
                Assert.Equal(1, exits);
            }
            finally
            {
                // Removing the handlers even when an assert fails keeps them from firing during
                // other tests.
                ContentPlaybackRequest.OnContentPlaybackRequest -= onPlay;
                ContentPlaybackRequest.OnContentExitRequest -= onExit;
            }
        }

        [Fact]
        public void DependenciesAreEvaluatedPerMediaTypeAndTheLibraryServesResourceBundles()
        {
            // A temporary persistent-data folder, deleted once the scene has run.
            string folder = ResourceScene.TempFolder("library-resources");
            // This source lets ResourceDatabase fetch bundles through the library's asset files
            // and content cache.
            var source = new LibraryExternalBundleSource();
            ResourceScene.WithPersistentData(folder, () =>
            {
                Library.Online();
                // The replaced database holds one bundle, "forest", with tree.png and bush.png.
                ResourceDatabase.ReplaceDatabase(ResourceScene.Database("forest/Assets/Library/Forest/tree.png", "forest/Assets/Library/Forest/bush.png"));
                ResourceDatabase.RegisterExternalSource(source);
                try
                {
                    Content game = Library.Db.GetContentByID(1005), song = Library.Db.GetContentByID(1001);
                    // 1005 is a minigame, so its list ends with asset file 31 from
                    // TestMinigameDependencies.
                    Assert.Equal(new[] { 30, 40, 31 }, ContentDependencyManager.GetAllAssetFileDependencies(game).Select(f => f.ID));
                    // The minigame's "tree" rule is expected to resolve to the forest bundle,
                    // which holds tree.png.
                    Assert.Equal(new[] { "forest" }, ContentDependencyManager.GetResourceDependencies(game).Select(r => r.ID));
                    // Song 1001 is expected to have no asset file dependencies.
                    Assert.Empty(ContentDependencyManager.GetAllAssetFileDependencies(song));
                    Assert.Equal(new[] { "scenery" }, source.GetAssetBundleDependencies("forest"));

                    // The forest bundle is downloaded into the content cache, then loaded from it.
                    AssetFile forest = Library.Db.GetAssetFileByID(40);
                    ResourceImageSprite tree = ResourceImageSprite.SpawnSprite("tree", ResourceScene.Rule(ResourceRuleTypes.NameContains, "tree"), null);
                    // FramesUntil returns true once the sprite is done, within its frame limit.
                    Assert.True(Boot.FramesUntil(() => tree.IsDone)); // frames while the bundle downloads
                    Assert.Equal("tree", tree.GetComponent<Image>().sprite.name);
                    Assert.True(ContentApplication.ContentCache.AssetIsAvailable(forest));

                    ResourceBundle bundle = ResourceDatabase.FindBundle("forest");
                    // With the default session cleared, the load below can succeed only from the
                    // cached file.
                    Session.DefaultSession = null; // no downloads now: the cached file serves it
                    Assert.False(source.LoadAssetBundle(bundle, "forest", 0).HasError);
                    ContentApplication.ContentCache.EvictAssetFile(forest);
                    // After eviction, with no session, the source reports the download error
                    // NO_SESSION.
                    Assert.Equal("Failed to download the resource asset file with error: NO_SESSION", source.LoadAssetBundle(bundle, "forest", 0).Error);
                    // A bundle name that has no asset file gives a not-found error rather than a
                    // download error.
                    Assert.Equal("The resource asset could not be found.", source.LoadAssetBundle(bundle, "desert", 0).Error);
                }
                finally
                {
                    ResourceDatabase.UnregisterExternalSource(source);
                }
            });
            Directory.Delete(folder, true);
        }
    }

    [Collection("Engine")]
    public class BPackTests
    {
        /// <summary>
        /// Row covers one field of each kind BPack must handle: private with and without
        /// SerializedProperty, plain public, attributed public, NonSerialized, object-typed arrays
        /// and floats, a dictionary of lists, an enum, uint, float, bool and a nested Row.
        /// </summary>
        [Serializable]
        sealed class Row
        {
            [SerializedProperty("n")] private int number;
            private string text;
            public long Public;
            [SerializedProperty("when")] public DateTime When;
            [NonSerialized] public int Skipped;
            public object Value;
            public object Items;
            public Dictionary<int, List<string>> Map;
            public MediaType Kind;
            public uint Crc;
            public float Ratio;
            public bool Flag;
            public Row Child;

            public Row() { }
            public Row(int number, string text) { this.number = number; this.text = text; }
            /// <summary>
            /// Exposes the two private fields as a tuple, so tests can compare them.
            /// </summary>
            public (int, string) Private { get { return (number, text); } }
        }

        [Fact]
        public void BPackRoundTripsEachValueKindAndWritesPublicFieldsOnlyWhenAsked()
        {
            var when = new DateTime(2026, 12, 10, 8, 30, 0, DateTimeKind.Utc);
            // Skipped is 5 here but is expected to read back as 0. The child has a null text and a
            // boxed float in Value.
            var row = new Row(7, "seven") { Public = 1L << 40, When = when, Skipped = 5, Value = new[] { "a", "b" }, Items = new[] { 1, 2 },
                Map = new Dictionary<int, List<string>> { { 3, new List<string> { "x" } } }, Kind = MediaType.Exam, Crc = uint.MaxValue, Ratio = 0.5f, Flag = true,
                Child = new Row(8, null) { Value = 2.5f } };

            // Passing true also writes public fields without the attribute.
            Row all = BPack.Deserialize<Row>(BPack.Serialize(row, true));
            // Skipped comes back as 0 because NonSerialized fields are not written.
            Assert.Equal(((7, "seven"), 1L << 40, when, 0, MediaType.Exam, uint.MaxValue, 0.5f, true), (all.Private, all.Public, all.When, all.Skipped, all.Kind, all.Crc, all.Ratio, all.Flag));
            // Object-typed fields come back with their runtime array types, string[] and int[].
            Assert.Equal(new[] { "a", "b" }, Assert.IsType<string[]>(all.Value));
            Assert.Equal(new[] { 1, 2 }, Assert.IsType<int[]>(all.Items));
            Assert.Equal(new[] { "x" }, all.Map[3]);
            Assert.Equal(((8, (string)null), 2.5f), (all.Child.Private, all.Child.Value));

            // Without the flag, Public and Map are not written, so they read back as 0 and null.
            Row privateOnly = BPack.Deserialize<Row>(BPack.Serialize(row));
            Assert.Equal(((7, "seven"), 0L, when, null), (privateOnly.Private, privateOnly.Public, privateOnly.When, privateOnly.Map)); // [SerializedProperty] public fields go too

            Row outValue;
            // JSON text is not a BPack stream, so TryDeserialize returns false and sets the out
            // value to null.
            Assert.False(BPack.TryDeserialize(new MemoryStream(System.Text.Encoding.UTF8.GetBytes("{\"n\": 7}")), out outValue));
            Assert.Null(outValue);
        }
    }
}
