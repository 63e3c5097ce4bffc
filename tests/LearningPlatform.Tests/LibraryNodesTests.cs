/*
 * Checks that the library's script nodes give the same results as direct calls on the content
 * database, the content host, the startup parameters and the favourites manager. NodeChain writes
 * a script that starts from a screen activation event and runs each added node in turn. Recording
 * nodes copy chosen outputs into RecordAction.Values, which Run clears and returns for comparison
 * with expected arrays. Two helper nodes feed the chain the database and single startup
 * parameters, and TestUserDataStore gives the host an in-memory store. Both test classes restart
 * the library first and share the "Engine" collection, since the library, scene and recorded
 * values are static.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalmScript;
using Favourites;
using LibraryContent;
using LibraryContent.Database;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>Test-only node: gives the app's content database, as a script's host hands it to the database nodes.</summary>
    [ScriptNode("Actions/Tests/Content Database", "Gives the content database.")]
    sealed class ContentDatabaseSourceAction : ScriptAction
    {
        [ScriptPort("result", "The content database.")]
        readonly OutputPort<ContentDatabase> result = new OutputPort<ContentDatabase>();

        /// <summary>
        /// The output is assigned before SetAsDone, so the value is in place by the time the node
        /// reports completion.
        /// </summary>
        protected override void OnExecuted()
        {
            // Read at execution time rather than at construction, so the node gives whatever
            // database the library holds when the chain runs after Library.Restart.
            result.Value = ContentApplication.ContentDatabase;
            SetAsDone();
        }
    }

    /// <summary>Test-only node: an element of an array of startup parameters.</summary>
    [ScriptNode("Actions/Tests/Startup Parameter At", "Gives an element of the array.")]
    sealed class StartupParameterAtAction : ScriptAction
    {
        [ScriptPort("parameters", "The array.")]
        readonly InputPort<CommonStartupParameter[]> parameters = new InputPort<CommonStartupParameter[]>();

        [ScriptPort("index", "The index.")]
        readonly InputPort<int> index = new InputPort<int>();

        [ScriptPort("result", "The element.")]
        readonly OutputPort<CommonStartupParameter> result = new OutputPort<CommonStartupParameter>();

        protected override void OnExecuted()
        {
            // The int port converts implicitly to an index, so an index outside the array throws
            // IndexOutOfRangeException. The tests pick indexes from the known order of parameters,
            // e.g. 5 for "speed" after the five parameters that content 1002 brings.
            result.Value = parameters.GetValue()[index];
            SetAsDone();
        }
    }

    /// <summary>Test-only user data store of a content host: values kept by key.</summary>
    sealed class TestUserDataStore : IContentUserDataStore
    {
        /// <summary>
        /// Values are kept as object, so the typed getters below only find a key whose stored value
        /// has the matching runtime type.
        /// </summary>
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        /// <summary>
        /// Counts calls to Save; the user data store test expects exactly one after its chain runs.
        /// </summary>
        public int Saves;

        public int Count { get { return values.Count; } }
        public void Clear() { values.Clear(); }
        public bool ContainsKey(string key) { return values.ContainsKey(key); }
        public bool RemoveKey(string key) { return values.Remove(key); }
        /// <summary>
        /// Falls back to defaultValue both when the key is missing and when it holds another type.
        /// A float stored under "time" makes GetInt("time", 0) return 0.
        /// </summary>
        public int GetInt(string key, int defaultValue) { int v; return TryGetInt(key, out v) ? v : defaultValue; }
        public float GetFloat(string key, float defaultValue) { float v; return TryGetFloat(key, out v) ? v : defaultValue; }
        /// <summary>
        /// Unlike the int and float getters, there is no default parameter here; a miss gives null.
        /// </summary>
        public string GetString(string key) { string v; return TryGetString(key, out v) ? v : null; }
        public bool TryGetInt(string key, out int value) { return TryGet(key, out value); }
        public bool TryGetFloat(string key, out float value) { return TryGet(key, out value); }
        public bool TryGetString(string key, out string text) { return TryGet(key, out text); }

        public bool TryGet<T>(string key, out T value)
        {
            object stored;
            // The "is T" check makes a type mismatch count as not found. "stars" holds an int, so
            // TryGetString("stars") fails, which the test records as
            // "ContentUserDataStoreCallTryGetString false". A stored null also fails this check.
            bool found = values.TryGetValue(key, out stored) && stored is T;
            // On a miss the out value is default(T): 0 for numbers, null for strings.
            value = found ? (T)stored : default(T);
            return found;
        }

        public void SetInt(string key, int value) { Set(key, value); }
        public void SetFloat(string key, float value) { Set(key, value); }
        public void SetString(string key, string text) { Set(key, text); }
        /// <summary>
        /// The indexer overwrites an existing key instead of throwing, so setting a key twice keeps
        /// only the last value and Count does not grow.
        /// </summary>
        public void Set<T>(string key, T value) { values[key] = value; }
        /// <summary>
        /// Nothing is written anywhere; the call only bumps Saves and reports success.
        /// </summary>
        public bool Save() { Saves++; return true; }
    }

    /// <summary>Writes a script whose nodes run one after the other from a screen's activation, recording outputs.</summary>
    sealed class NodeChain
    {
        /// <summary>
        /// Every chain begins at the "activated" event node, and each node added later is appended
        /// with Then, so the nodes run in the order the builder calls were made.
        /// </summary>
        readonly ScriptDefinition script = new ScriptDefinition().Node("activated", "Screens.ScriptingNodes.ScreenActivatedEvent").Tails("activated");
        /// <summary>
        /// One counter feeds the "b", "g" and "r" prefixes, so generated ids never repeat within a
        /// chain. Ids passed to Node by hand must avoid those generated forms.
        /// </summary>
        int count;

        /// <summary>Adds a node: ports are constants, or data links written "@node" (its "result") or "@node.output".</summary>
        public NodeChain Node(string id, string type, params object[] ports)
        {
            // A plain node is added with no named flow outputs, unlike Branch, which names the one
            // output the flow leaves by.
            return Add(id, type, new string[0], ports);
        }

        /// <summary>Adds a branch node that the flow leaves by the given output ("true" or "false"), and records that.</summary>
        public NodeChain Branch(string type, string outcome, params object[] ports)
        {
            // The branch is added with only the expected outcome as its flow output. The recorder
            // is chained after that output, so its text appears only when the branch takes it.
            string id = "b" + count++;
            Add(id, type, new[] { outcome }, ports);
            // The recorded text is the type's last dotted segment plus the outcome. For example,
            // "LibraryContent.ScriptNodes.ContentUserDataStoreGetExists" with "true" gives
            // "ContentUserDataStoreGetExists true". For a name without a dot, LastIndexOf returns
            // -1, so the whole name is kept.
            return Node("r" + count++, typeof(RecordAction).FullName, "value", type.Substring(type.LastIndexOf('.') + 1) + " " + outcome);
        }

        /// <summary>Adds a node and records one of its outputs.</summary>
        public NodeChain Get(string type, params object[] ports)
        {
            // The same as Output with the "result" port, which most generated nodes use for their
            // value.
            return Output(type, "result", ports);
        }

        public NodeChain Output(string type, string output, params object[] ports)
        {
            // The generated id is taken before Node runs, so Record links to this exact node even
            // though Node does not advance the counter itself.
            string id = "g" + count++;
            Node(id, type, ports);
            return Record(id, output);
        }

        public NodeChain Record(string from, string output = "result")
        {
            // Builds a link string of the form "@g3.downloading" and hands it to Node, so Add
            // parses it back into a data link to the recorder's "value" input.
            return Node("r" + count++, typeof(RecordAction).FullName, "value", "@" + from + "." + output);
        }

        NodeChain Add(string id, string type, string[] outputs, object[] ports)
        {
            // Ports come as name/value pairs, so an odd count throws IndexOutOfRangeException on
            // ports[i + 1]. A port name given twice makes Dictionary.Add throw.
            var constants = new Dictionary<string, object>();
            var links = new List<(string input, string from, string output)>();
            for (int i = 0; i < ports.Length; i += 2)
            {
                // Only strings that start with "@" become links. Ints, arrays and ordinary strings
                // such as "Letters.PNG" stay constants.
                string link = ports[i + 1] as string;
                if (link != null && link.StartsWith("@"))
                {
                    // Splits "@all.startupParameters" into node "all" and output
                    // "startupParameters"; "@db" alone gives output "result". Anything after a
                    // second dot is ignored.
                    string[] parts = link.Substring(1).Split('.');
                    links.Add(((string)ports[i], parts[0], parts.Length > 1 ? parts[1] : "result"));
                }
                else
                {
                    constants.Add((string)ports[i], ports[i + 1]);
                }
            }
            // A type name without a dot gets the "LibraryContent.ScriptingNodes." namespace, while
            // dotted names are used as given. Constants are passed as null when a node has none.
            script.Then(id, type.Contains('.') ? type : "LibraryContent.ScriptingNodes." + type, constants.Count > 0 ? constants : null, outputs);
            // Each link wires the named output of an earlier node into an input of this node. The
            // links are added after Then, so the target node already exists in the script.
            foreach (var (input, from, output) in links) script.Data(from, id, input, output);
            return this;
        }

        /// <summary>Runs the script on a screen's activation and the frames after it; the recorded values.</summary>
        public List<object> Run(int frames = 3)
        {
            // Values is static, so it is emptied first to keep a previous run's records out of
            // this result.
            RecordAction.Values.Clear();
            CalmScene.Host(script.ToString());
            // The screen must already exist; each test class constructor adds "screen_A". The
            // extra frames give nodes that finish later a chance to record.
            CalmScene.Activate("screen_A", frames);
            // ToList copies the records, so the next Run's Clear leaves the returned list intact.
            return RecordAction.Values.ToList();
        }
    }

    /// <summary>
    /// xUnit runs tests of one collection one at a time, which keeps the shared library, scene and
    /// RecordAction.Values from being used by two tests at once.
    /// </summary>
    [Collection("Engine")]
    public class LibraryNodesTests : IDisposable
    {
        /// <summary>
        /// These names contain dots, so NodeChain.Add uses them as given without adding its own
        /// namespace.
        /// </summary>
        const string Nodes = "LibraryContent.ScriptNodes.";

        public LibraryNodesTests()
        {
            // xUnit builds a new instance for each test, so every test starts from a freshly
            // restarted library with the screen added.
            Library.Restart();
            CalmScene.AddScreen("screen_A");
        }

        public void Dispose()
        {
            // The content host set by a test is unset before the restart, so later tests do not
            // see its calls or its user data store.
            TestContentHost.Unset();
            Library.Restart();
        }

        [Fact]
        public void DatabaseAndDownloaderNodesLookUpTheDatabase()
        {
            // Expected values come from direct calls on Library.Db. The chain's source node reads
            // ContentApplication.ContentDatabase, so the comparison holds only when both give the
            // same database.
            ContentDatabase db = Library.Db;
            List<object> values = new NodeChain()
                .Node("db", typeof(ContentDatabaseSourceAction).FullName)
                .Get("ContentDatabaseCallGetAssetFileByID", "contentDatabase", "@db", "fileID", 30)
                .Get("ContentDatabaseCallGetAssetFileByName", "contentDatabase", "@db", "fileName", "Letters.PNG")
                .Get("ContentDatabaseCallGetContentByID", "contentDatabase", "@db", "contentID", 1003)
                .Get("ContentDatabaseCallGetCourseByID", "contentDatabase", "@db", "courseID", 12)
                .Get("ContentDatabaseCallGetCourseByLegacyID", "contentDatabase", "@db", "courseID", "letters-v1")
                .Get("ContentDatabaseCallGetLearningPathByID", "contentDatabase", "@db", "learningPathID", 201)
                .Get("ContentDatabaseCallGetResourceAssetByID", "contentDatabase", "@db", "resourceAssetID", "forest")
                .Get("ContentDatabaseCallGetSubjectByID", "contentDatabase", "@db", "subjectID", 1)
                .Get("ContentDatabaseCallGetAllAssetFiles", "contentDatabase", "@db")
                .Get("ContentDatabaseCallGetAllContents", "contentDatabase", "@db")
                .Get("ContentDatabaseCallGetAllCourses", "contentDatabase", "@db")
                .Get("ContentDatabaseCallGetAllLearningPaths", "contentDatabase", "@db")
                .Get("ContentDatabaseCallGetAllResourceAssets", "contentDatabase", "@db")
                .Get("ContentDatabaseCallGetAllSubjects", "contentDatabase", "@db")
                .Get("ContentDatabaseGetCompatibilityVersion", "contentDatabase", "@db")
                .Get("ContentDatabaseGetDatabasePath", "contentDatabase", "@db")
                .Branch("ContentDatabaseGetFailedToLoad", "false", "contentDatabase", "@db")
                .Node("url", "ContentDatabaseDownloaderSetDatabaseIndexUrl", "databaseIndexUrl", "http://localhost:9/content_db.index")
                .Get("ContentDatabaseDownloaderGetDatabaseIndexUrl")
                .Branch("ContentDatabaseDownloaderGetIsCheckingForUpdates", "false")
                .Branch("ContentDatabaseDownloaderGetIsUpdatingDatabase", "false")
                .Run();

            // The name "Letters.PNG" is expected to find file 11, and the legacy course id
            // "letters-v1" course 11. Because the URL is set before it is read, the getter returns
            // the value just set.
            Assert.Equal(new object[]
            {
                db.GetAssetFileByID(30), db.GetAssetFileByID(11), db.GetContentByID(1003), db.GetCourseByID(12), db.GetCourseByID(11), db.GetLearningPathByID(201),
                db.GetResourceAssetByID("forest"), db.GetSubjectByID(1), db.GetAllAssetFiles(), db.GetAllContents(), db.GetAllCourses(), db.GetAllLearningPaths(),
                db.GetAllResourceAssets(), db.GetAllSubjects(), 3, db.DatabasePath, "ContentDatabaseGetFailedToLoad false",
                "http://localhost:9/content_db.index", "ContentDatabaseDownloaderGetIsCheckingForUpdates false", "ContentDatabaseDownloaderGetIsUpdatingDatabase false"
            }, values);
        }

        [Fact]
        public void ContentLearningPathAndNodeNodesReadTheTree()
        {
            ContentDatabase db = Library.Db;
            List<object> values = new NodeChain()
                .Node("db", typeof(ContentDatabaseSourceAction).FullName)
                .Node("trace", "ContentDatabaseCallGetContentByID", "contentDatabase", "@db", "contentID", 1002)
                .Node("song", "ContentDatabaseCallGetContentByID", "contentDatabase", "@db", "contentID", 1001)
                .Get("ContentGetActivityMediaSubType", "content", "@trace")
                .Get("ContentGetAssetFileIDs", "content", "@trace")
                .Branch("ContentGetHasIcon", "false", "content", "@trace")
                .Branch("ContentGetHasIcon", "true", "content", "@song")
                .Get("ContentGetID", "content", "@trace")
                .Get("ContentGetIconFileID", "content", "@song")
                .Get("ContentGetIndexInNode", "content", "@trace")
                .Get("ContentGetMediaSubType", "content", "@trace")
                .Get("ContentGetMediaType", "content", "@song")
                .Get("ContentGetName", "content", "@trace")
                .Get("ContentGetNodeIndex", "content", "@trace")
                .Get("ContentGetParameters", "content", "@trace")
                .Get("ContentGetParentLearningPathID", "content", "@trace")
                .Get("ContentGetTypeName", "content", "@trace")
                .Get("ContentCallGetAssetFiles", "content", "@song")
                .Get("ContentCallGetIconFile", "content", "@song")
                .Node("apply", "ContentCallApplyParameters", "content", "@trace", "clearFirst", true)
                .Node("path", "ContentGetParent", "content", "@trace")
                .Get("LearningPathGetContentCount", "learningPath", "@path")
                .Get("LearningPathGetContents", "learningPath", "@path")
                .Get("LearningPathCallGetContent", "learningPath", "@path", "index", 2)
                .Get("LearningPathGetID", "learningPath", "@path")
                .Get("LearningPathGetIndex", "learningPath", "@path")
                .Get("LearningPathGetName", "learningPath", "@path")
                .Get("LearningPathGetNodeCount", "learningPath", "@path")
                .Get("LearningPathGetNodes", "learningPath", "@path")
                .Get("LearningPathGetNumber", "learningPath", "@path")
                .Get("LearningPathGetParent", "learningPath", "@path")
                .Get("LearningPathGetParentCourseID", "learningPath", "@path")
                .Node("node", "LearningPathCallGetNode", "learningPath", "@path", "index", 0)
                .Get("LearningPathNodeGetContentCount", "learningPathNode", "@node")
                .Get("LearningPathNodeGetContents", "learningPathNode", "@node")
                .Get("LearningPathNodeCallGetContent", "learningPathNode", "@node", "index", 1)
                .Get("LearningPathNodeGetIndex", "learningPathNode", "@node")
                .Get("LearningPathNodeGetNumber", "learningPathNode", "@node")
                .Get("LearningPathNodeGetParent", "learningPathNode", "@node")
                .Run();

            // Content 1002 "Trace A" has no icon and sits in learning path 101; content 1001 is a
            // song with icon file 20.
            Content trace = db.GetContentByID(1002), song = db.GetContentByID(1001);
            LibraryContent.Database.LearningPath vowels = trace.Parent;
            // Entries follow the chain's order. ContentCallApplyParameters records nothing and
            // ContentGetParent only feeds "@path", so after the icon file of 1001 the next entry
            // is the path's content count, 3.
            Assert.Equal(new object[]
            {
                ActivityMediaSubType.Trace, new[] { 31, 36 }, "ContentGetHasIcon false", "ContentGetHasIcon true", 1002, 20, 1, 2, MediaType.Song, "Trace A", 0,
                trace.Parameters, 101, "Tracing", new[] { db.GetAssetFileByID(30) }, db.GetAssetFileByID(20),
                3, vowels.Contents, db.GetContentByID(1003), 101, 0, "Vowels", 2, vowels.Nodes, 1, db.GetCourseByID(11), 11,
                2, vowels.Nodes[0].Contents, trace, 0, 1, vowels
            }, values);
            // ApplyParameters with clearFirst set leaves the trace's parameters as the only
            // startup parameters, with raw values "A", 3 and true.
            Assert.Equal(new object[] { "A", 3, true }, ContentApplication.ContentStartupParameters.GetAllStartupParameters().Select(p => p.GetRawValue()));
        }

        [Fact]
        public void CourseSubjectResourceAssetAndAssetFileNodesReadTheirRows()
        {
            // Course 11 is "Letters" with two learning paths, and course 12 "Numbers" has no icon.
            // Both belong to subject 1.
            ContentDatabase db = Library.Db;
            List<object> values = new NodeChain()
                .Node("db", typeof(ContentDatabaseSourceAction).FullName)
                .Node("course", "ContentDatabaseCallGetCourseByID", "contentDatabase", "@db", "courseID", 11)
                .Node("numbers", "ContentDatabaseCallGetCourseByID", "contentDatabase", "@db", "courseID", 12)
                .Get("CourseCallGetIconFile", "course", "@course")
                .Get("CourseCallGetLearningPath", "course", "@course", "index", 1)
                .Branch("CourseGetHasIcon", "false", "course", "@numbers")
                .Get("CourseGetID", "course", "@course")
                .Get("CourseGetIconFileID", "course", "@course")
                .Get("CourseGetLearningPathCount", "course", "@course")
                .Get("CourseGetLearningPaths", "course", "@course")
                .Get("CourseGetLegacyID", "course", "@course")
                .Get("CourseGetName", "course", "@numbers")
                .Get("CourseGetParentSubjectID", "course", "@course")
                .Get("CourseGetSystemName", "course", "@course")
                .Node("subject", "CourseGetParent", "course", "@course")
                .Get("SubjectGetCourseCount", "subject", "@subject")
                .Get("SubjectGetCourses", "subject", "@subject")
                .Get("SubjectGetID", "subject", "@subject")
                .Get("SubjectGetIconFileID", "subject", "@subject")
                .Get("SubjectGetName", "subject", "@subject")
                .Branch("SubjectGetHasIcon", "true", "subject", "@subject")
                .Get("SubjectCallGetCourse", "subject", "@subject", "index", 1)
                .Get("SubjectCallGetIconFile", "subject", "@subject")
                .Node("forest", "ContentDatabaseCallGetResourceAssetByID", "contentDatabase", "@db", "resourceAssetID", "forest")
                .Get("ResourceAssetGetDependencies", "resourceAsset", "@forest")
                .Get("ResourceAssetGetFileID", "resourceAsset", "@forest")
                .Get("ResourceAssetGetID", "resourceAsset", "@forest")
                .Node("file", "ResourceAssetCallGetFile", "resourceAsset", "@forest")
                .Get("AssetFileGetAssetType", "assetFile", "@file")
                .Get("AssetFileGetCRC", "assetFile", "@file")
                .Get("AssetFileGetExtension", "assetFile", "@file")
                .Get("AssetFileGetID", "assetFile", "@file")
                .Branch("AssetFileGetIsPlatformSpecific", "true", "assetFile", "@file")
                .Get("AssetFileGetName", "assetFile", "@file")
                .Get("AssetFileGetNameWithoutExtension", "assetFile", "@file")
                .Get("AssetFileGetSize", "assetFile", "@file")
                .Get("AssetFileGetVersion", "assetFile", "@file")
                .Run();

            // The "forest" resource asset points at file 40. Its CRC and Size come from the row
            // itself, so the test reads them back instead of fixing numbers.
            Course letters = db.GetCourseByID(11);
            AssetFile forest = db.GetAssetFileByID(40);
            // The subject icon file is 10, and its second course, at index 1, is course 12. File
            // 40 is a platform-specific asset bundle named "forest.bundle", version 1.
            Assert.Equal(new object[]
            {
                db.GetAssetFileByID(11), db.GetLearningPathByID(102), "CourseGetHasIcon false", 11, 11, 2, letters.LearningPaths, "letters-v1", "Numbers", 1, "Letters",
                2, letters.Parent.Courses, 1, 10, "Reading", "SubjectGetHasIcon true", db.GetCourseByID(12), db.GetAssetFileByID(10),
                new[] { "scenery" }, 40, "forest",
                AssetType.AssetBundle, forest.CRC, ".bundle", 40, "AssetFileGetIsPlatformSpecific true", "forest.bundle", "forest", forest.Size, 1
            }, values);
        }

        [Fact]
        public void ApplicationAnalyticsExaminationAndPlaybackNodesReachTheHost()
        {
            // The host records each call it receives in Calls; the second assertion checks them in
            // call order.
            var host = new TestContentHost();
            host.Set();
            var played = new List<string>();
            int exits = 0;
            // Playback and exit requests reach the test through these static events. Only the
            // content name is kept, so the two playback nodes can be told apart.
            ContentPlaybackRequest.ContentPlaybackRequestCallback onPlay = c => played.Add(c.Name);
            ContentPlaybackRequest.ContentExitRequestCallback onExit = () => exits++;
            ContentPlaybackRequest.OnContentPlaybackRequest += onPlay;
            ContentPlaybackRequest.OnContentExitRequest += onExit;
            // The handlers are removed in finally, so a failed assertion cannot leave them
            // attached to the static events for later tests.
            try
            {
                // Names with the Nodes prefix are used as given; the others get NodeChain's own
                // namespace. Nodes without Get or Output still run in order, but record nothing.
                List<object> values = new NodeChain()
                    .Get(Nodes + "ContentApplicationCallShowOverlay")
                    .Get(Nodes + "ContentApplicationCallHideOverlay")
                    .Get(Nodes + "ContentApplicationGetIsOverlayShown")
                    .Get(Nodes + "ContentApplicationCallGetPersistentDataPath", "filePath", "a.txt")
                    .Node("p", Nodes + "ContentApplicationCallReportProgress", "progress", 2, "maxProgress", 4)
                    .Node("perf", Nodes + "ContentApplicationCallReportPerformance", "performance", 0.5)
                    .Node("restart", Nodes + "ContentApplicationCallReportRestart")
                    .Node("finished", Nodes + "ContentApplicationCallReportFinished")
                    .Node("success", "ContentApplicationCallReportSuccessful")
                    .Node("failure", "ContentApplicationCallReportFailure")
                    .Get(Nodes + "ContentApplicationCallGetContentType", "contentKey", "song")
                    .Get(Nodes + "ContentApplicationCallStartContentWithKey", "contentKey", "song")
                    .Get(Nodes + "ContentApplicationGetBookPageLoadType")
                    .Output(Nodes + "ContentApplicationCallGetContentDownloadStatus", "downloading", "contentKey", "song")
                    .Node("loaded", Nodes + "ContentApplicationSetIsContentFinishedLoading", "isContentFinishedLoading", true)
                    .Get(Nodes + "ContentApplicationGetIsContentFinishedLoading")
                    .Node("correct", "ContentAnalyticsCallReportCorrectInteraction", "idPort", "q1", "contextPort", "apple")
                    .Node("incorrect", "ContentAnalyticsCallReportIncorrectInteraction", "idPort", "q2", "contextPort", "ant")
                    .Node("answer", "ExaminationResultsCallReportAnswer", "questionPort", "q1", "answerPort", 2)
                    .Node("answers", "ExaminationResultsCallReportAnswers", "questionsPort", new[] { "q1", "q2" }, "answersPort", new[] { 2, 3 })
                    .Node("play", "ContentPlaybackRequestContentPlayback2", "contentID", 1002)
                    .Node("db", typeof(ContentDatabaseSourceAction).FullName)
                    .Node("ant", "ContentDatabaseCallGetContentByID", "contentDatabase", "@db", "contentID", 1003)
                    .Node("play2", "ContentPlaybackRequestContentPlayback1", "content", "@ant")
                    .Node("exit", "ContentPlaybackRequestContentExit")
                    .Run();

                // In order: show and hide results, overlay not shown, the host's path for "a.txt",
                // the content type and start result for "song", the book page load type, the
                // "downloading" output of the download status, and the loading flag just set.
                Assert.Equal(new object[] { true, true, false, "/content/a.txt", "type of song", true, BookPageLoadTypes.ThreePages, true, true }, values);
                // Progress, performance, restart, finished, success and failure appear between
                // hide and start because their nodes run in that order, although their outputs are
                // not recorded.
                Assert.Equal(new[] { "show", "hide", "progress 2/4", "performance 0.5", "restart", "finished", "successful", "failure", "start song",
                    "correct q1 apple", "incorrect q2 ant", "answer q1=2", "answers q1,q2=2,3" }, host.Calls);
                // Playback by ID 1002 gives "Trace A", then playback of the linked content 1003
                // gives "The Ant".
                Assert.Equal(new[] { "Trace A", "The Ant" }, played);
                Assert.Equal(1, exits);
            }
            finally
            {
                ContentPlaybackRequest.OnContentPlaybackRequest -= onPlay;
                ContentPlaybackRequest.OnContentExitRequest -= onExit;
            }
        }

        [Fact]
        public void UserDataStoreAndStartupParameterNodesUseTheHostsStoreAndTheParameters()
        {
            var store = new TestUserDataStore();
            // The store is attached to the host before Set, so the user data store nodes find it
            // through the host.
            new TestContentHost { ContentUserDataStore = store }.Set();
            ContentPlaybackRequest.ContentPlaybackRequestCallback onPlay = c => { };
            ContentPlaybackRequest.OnContentPlaybackRequest += onPlay; // the host that plays content
            // The request runs while a playback subscriber is attached and fills the startup
            // parameters. They come before the three added below, which is why index 5 is "speed",
            // 6 "words" and 7 "pages".
            ContentPlaybackRequest.IssueContentPlaybackRequest(1002); // letter, strokes, guided, path, course
            ContentPlaybackRequest.OnContentPlaybackRequest -= onPlay;
            ContentApplication.ContentStartupParameters.AddStartupParameter(new GenericStartupParameter<float>("speed", 1.5f), false);
            ContentApplication.ContentStartupParameters.AddStartupParameter(new GenericStartupParameter<string[]>("words", new[] { "ant", "apple" }), false);
            ContentApplication.ContentStartupParameters.AddStartupParameter(new GenericStartupParameter<int[]>("pages", new[] { 1, 2 }), false);

            // Three sets give a count of 3. RemoveKey and Clear then bring the count to 0.
            // "missing" is never set, so GetFloat returns its default of 2.5.
            List<object> values = new NodeChain()
                .Branch(Nodes + "ContentUserDataStoreGetExists", "true")
                .Node("si", Nodes + "ContentUserDataStoreCallSetInt", "key", "stars", "value", 3)
                .Node("sf", Nodes + "ContentUserDataStoreCallSetFloat", "key", "time", "value", 1.5)
                .Node("ss", Nodes + "ContentUserDataStoreCallSetString", "key", "name", "text", "Mina")
                .Get(Nodes + "ContentUserDataStoreCallGetInt", "key", "stars", "defaultValue", 0)
                .Get(Nodes + "ContentUserDataStoreCallGetFloat", "key", "missing", "defaultValue", 2.5)
                .Get(Nodes + "ContentUserDataStoreCallGetString", "key", "name")
                .Branch(Nodes + "ContentUserDataStoreCallTryGetInt", "true", "key", "stars")
                .Branch(Nodes + "ContentUserDataStoreCallTryGetFloat", "true", "key", "time")
                .Branch(Nodes + "ContentUserDataStoreCallTryGetString", "false", "key", "stars")
                .Branch(Nodes + "ContentUserDataStoreCallContainsKey", "true", "key", "name")
                .Output(Nodes + "ContentUserDataStoreGetCount", "count")
                .Branch(Nodes + "ContentUserDataStoreCallRemoveKey", "true", "key", "time")
                .Branch(Nodes + "ContentUserDataStoreCallSave", "true")
                .Node("clear", Nodes + "ContentUserDataStoreCallClear")
                .Output(Nodes + "ContentUserDataStoreGetCount", "count")
                .Node("all", "ContentStartupParametersCallGetAllStartupParameters")
                .Node("strokes", "ContentStartupParametersCallGetStartupParameters", "parameterKey", "strokes")
                .Output("ContentStartupParametersGetStartupParameterValues", "startupParameterValues", "parameterKey", "course")
                .Node("letter", typeof(StartupParameterAtAction).FullName, "parameters", "@all.startupParameters", "index", 0)
                .Node("count", typeof(StartupParameterAtAction).FullName, "parameters", "@strokes.startupParameters", "index", 0)
                .Node("guided", typeof(StartupParameterAtAction).FullName, "parameters", "@all.startupParameters", "index", 2)
                .Node("speed", typeof(StartupParameterAtAction).FullName, "parameters", "@all.startupParameters", "index", 5)
                .Node("words", typeof(StartupParameterAtAction).FullName, "parameters", "@all.startupParameters", "index", 6)
                .Node("pages", typeof(StartupParameterAtAction).FullName, "parameters", "@all.startupParameters", "index", 7)
                .Output("StartupParameterCallGetKey", "key", "startupParameter", "@letter")
                .Output("StartupParameterCallGetStringValue", "stringValue", "startupParameter", "@letter")
                .Output("StartupParameterCallGetIntegerValue", "integerValue", "startupParameter", "@count")
                .Output("StartupParameterCallGetBooleanValue", "booleanValue", "startupParameter", "@guided")
                .Output("StartupParameterCallGetFloatValue", "floatValue", "startupParameter", "@speed")
                .Output("StartupParameterCallGetStringArrayValue", "stringArrayValue", "startupParameter", "@words")
                .Output("StartupParameterCallGetIntArrayValue", "intArrayValue", "startupParameter", "@pages")
                .Output("StartupParameterCallGetValueType", "type", "startupParameter", "@pages")
                .Output("StartupParameterCallGetValue", "value", "startupParameter", "@count", "valueType", "System.Int32")
                .Node("clearOne", "ContentStartupParametersCallClearStartupParameters", "parameterKey", "letter")
                .Node("left", "ContentStartupParametersCallGetAllStartupParameters")
                .Record("left", "startupParameters")
                .Node("clearAll", "ContentStartupParametersCallClearAllStartupParameters")
                .Node("none", "ContentStartupParametersCallGetAllStartupParameters")
                .Record("none", "startupParameters")
                .Run();

            // The comparison covers the first 22 records. Index 22 holds the parameters left after
            // clearing "letter", and index 23 those left after clearing all, so both are checked
            // separately below.
            Assert.Equal(new object[]
            {
                "ContentUserDataStoreGetExists true", 3, 2.5f, "Mina", "ContentUserDataStoreCallTryGetInt true", "ContentUserDataStoreCallTryGetFloat true",
                "ContentUserDataStoreCallTryGetString false", "ContentUserDataStoreCallContainsKey true", 3, "ContentUserDataStoreCallRemoveKey true",
                "ContentUserDataStoreCallSave true", 0, new object[] { "letters" },
                "letter", "A", 3, true, 1.5f, new[] { "ant", "apple" }, new[] { 1, 2 }, typeof(int[]), 3
            }, values.Take(22));
            // Clearing "letter" removes only that key and keeps the remaining parameters in their
            // original order.
            Assert.Equal("strokes,guided,path,course,speed,words,pages", string.Join(",", ((CommonStartupParameter[])values[22]).Select(p => p.Key)));
            Assert.Empty((CommonStartupParameter[])values[23]);
            // One ContentUserDataStoreCallSave node ran, and nothing else in the chain saved.
            Assert.Equal(1, store.Saves);
        }
    }

    [Collection("Engine")]
    public class FavouritesTests : IDisposable
    {
        /// <summary>
        /// These names contain dots, so NodeChain uses them as given.
        /// </summary>
        const string Nodes = "Favourites.ScriptingNodes.";

        public FavouritesTests()
        {
            Library.Restart();
            CalmScene.AddScreen("screen_A");
            FavouritesManager.ClearCache();
            // Earlier runs may have left profile 7 files next to the save path; deleting them
            // makes every profile start with no favourites.
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(FavouritesManager.GetProfileFavouritesSavePath(7, 1)), "profile_7_*.json")) File.Delete(file);
        }

        public void Dispose()
        {
            // Only the cache is cleared here; the JSON files written during the test stay on disk
            // until the next constructor deletes them.
            FavouritesManager.ClearCache();
        }

        [Fact]
        public void FavouritesAreAddedRemovedListedByMediaTypeAndSavedPerProfile()
        {
            ContentDatabase db = Library.Db;
            ProfileFavourites mina = FavouritesManager.GetProfileFavourites(7, 1);
            // Profile favourites are cached per account and profile, so a second lookup returns
            // the same instance.
            Assert.Same(mina, FavouritesManager.GetProfileFavourites(7, 1));
            mina.AddContent(1001);
            mina.AddContent(new[] { db.GetContentByID(1003), db.GetContentByID(1001), db.GetContentByID(1006) }); // once each; 1006 is not in this database
            mina.AddContent(db.GetContentByID(1002));
            // Adding 1001 again is skipped and 1006 adds nothing, so the order of first addition
            // is 1001, 1003, 1002.
            Assert.Equal(new[] { 1001, 1003, 1002 }, mina.GetContents().Select(c => c.ID));
            Assert.Equal(new[] { 1001 }, mina.GetContents(MediaType.Song).Select(c => c.ID));
            // GetContents(1, 5) skips one entry and takes up to five, giving 1003 and 1002.
            Assert.Equal(new[] { 1003, 1002 }, mina.GetContents(1, 5).Select(c => c.ID));
            // The filter runs before paging: the non-songs are 1003 and 1002, and skipping one
            // leaves 1002.
            Assert.Equal(new[] { 1002 }, mina.GetContents(c => c.MediaType != MediaType.Song, 1, 5).Select(c => c.ID));
            Assert.True(mina.RemoveContent(1003));
            // The second removal finds nothing and returns false.
            Assert.False(mina.RemoveContent(db.GetContentByID(1003)));
            Assert.Equal(0, FavouritesManager.GetProfileFavourites(7, 2).ContentCount); // each profile its own
            Assert.Empty(FavouritesManager.GetProfileFavourites(7, 2).GetContents(0, 5)); // an empty list has an empty first page

            string path = FavouritesManager.GetProfileFavouritesSavePath(7, 1);
            // The file already holds the remaining IDs without any explicit save call, so adding
            // or removing content writes the profile's file.
            Assert.Equal(new[] { 1001, 1002 }, Utils.Json.Deserialize<Dictionary<string, int[]>>(File.ReadAllText(path))["contents"]);
            FavouritesManager.ClearCache();
            // With the cache cleared, the list is rebuilt from the JSON file and keeps the saved
            // order.
            Assert.Equal(new[] { 1001, 1002 }, FavouritesManager.GetProfileFavourites(7, 1).GetContents().Select(c => c.ID)); // read back from the file
        }

        [Fact]
        public void FavouritesNodesWrapTheProfilesFavourites()
        {
            // Adding 1002, then 1003, then all contents gives 14 entries. Entries already present
            // keep their first position, so the order starts 1002, 1003, 1001.
            List<object> values = new NodeChain()
                .Node("fav", Nodes + "FavouritesManagerCallGetProfileFavourites", "accountID", 7, "profileID", 1)
                .Node("db", typeof(ContentDatabaseSourceAction).FullName)
                .Node("ant", "ContentDatabaseCallGetContentByID", "contentDatabase", "@db", "contentID", 1003)
                .Node("all", "ContentDatabaseCallGetAllContents", "contentDatabase", "@db")
                .Node("add0", Nodes + "ProfileFavouritesCallAddContent0", "profileFavourites", "@fav", "contentID", 1002)
                .Node("add1", Nodes + "ProfileFavouritesCallAddContent1", "profileFavourites", "@fav", "content", "@ant")
                .Node("add2", Nodes + "ProfileFavouritesCallAddContent2", "profileFavourites", "@fav", "contents", "@all")
                .Get(Nodes + "ProfileFavouritesGetContentCount", "profileFavourites", "@fav")
                .Get(Nodes + "ProfileFavouritesCallGetContents0", "profileFavourites", "@fav")
                .Get(Nodes + "ProfileFavouritesCallGetContents1", "profileFavourites", "@fav", "offset", 3, "count", 5)
                .Get(Nodes + "ProfileFavouritesCallGetContents2", "profileFavourites", "@fav", "mediaType", "Song")
                .Get(Nodes + "ProfileFavouritesCallGetContents3", "profileFavourites", "@fav", "mediaType", "Storybook", "offset", 0, "count", 1)
                .Get(Nodes + "ProfileFavouritesCallGetContent", "profileFavourites", "@fav", "index", 1)
                .Get(Nodes + "ProfileFavouritesGetAccountID", "profileFavourites", "@fav")
                .Get(Nodes + "ProfileFavouritesGetProfileID", "profileFavourites", "@fav")
                .Branch(Nodes + "ProfileFavouritesCallRemoveContent0", "true", "profileFavourites", "@fav", "contentID", 1002)
                .Branch(Nodes + "ProfileFavouritesCallRemoveContent1", "true", "profileFavourites", "@fav", "content", "@ant")
                .Branch(Nodes + "ProfileFavouritesCallRemoveContent0", "false", "profileFavourites", "@fav", "contentID", 1002)
                .Output(Nodes + "ProfileFavouritesCallRemoveContent2", "removeCount", "profileFavourites", "@fav", "contents", "@all")
                .Get(Nodes + "ProfileFavouritesGetContentCount", "profileFavourites", "@fav")
                .Run();

            ContentDatabase db = Library.Db;
            // This is the order the chain's adds produce, used as expected values for the list,
            // the pages and the removals.
            Content[] order = new[] { 1002, 1003, 1001, 1004, 1005, 1007, 1008, 1009, 1010, 1011, 1100, 1202, 1203, 1204 }.Select(db.GetContentByID).ToArray();
            // Offset 3 with count 5 gives order[3] through order[7]. The only song is 1001 at
            // order[2], and the first storybook is 1003. The account ID is read as a long, 7L. The
            // second removal of 1002 finds nothing, and removing all contents counts the 12 still
            // present.
            Assert.Equal(new object[]
            {
                order.Length, order, order.Skip(3).Take(5).ToArray(), new[] { order[2] }, new[] { order[1] }, order[1], 7L, 1,
                "ProfileFavouritesCallRemoveContent0 true", "ProfileFavouritesCallRemoveContent1 true", "ProfileFavouritesCallRemoveContent0 false", order.Length - 2, 0
            }, values);
        }
    }
}
