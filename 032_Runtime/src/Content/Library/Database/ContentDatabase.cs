/*
 * Loads a catalog of subjects, courses, learning paths, contents, resource assets and asset files
 * from one file, either compressed binary or JSON, and keeps it in memory with lookup tables keyed
 * by ID. The constructor reads the file and replaces missing arrays with empty ones. It then fills
 * the lookup maps, calls Initialize(this) on each entity, and finally copies per-platform version
 * data into each AssetFile through SetVersionInfo. Internal Replace methods swap one array and
 * rebuild its map, and ResaveDatabase writes the current arrays back through a temporary file.
 * Static helpers locate the bundled and downloaded database files, copy the bundled one out, and
 * remove downloaded files of other compatibility versions.
 */
using BackendAPI;
using LibraryContent.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Utils;

namespace LibraryContent.Database
{
    /// <summary>
    /// One file entry of the catalog. The four serialized fields come from the database file under
    /// the keys shown. Version, CRC and size are not stored with the entry; they stay at their
    /// defaults until ContentDatabase applies a matching AssetFileVersion through SetVersionInfo.
    /// </summary>
    [Serializable]
    public sealed class AssetFile
    {
        // Serialized properties
        [SerializedProperty("asset_file_mid")]
        private int id;
        [SerializedProperty("name")]
        private string name;
        [SerializedProperty("is_platform_specific")]
        private bool isPlatformSpecific;
        [SerializedProperty("asset_type")]
        private AssetType assetType;

        // Can be updated after load time
        [NonSerialized]
        private int version;
        [NonSerialized]
        private uint crc;
        [NonSerialized]
        private long size;

        // Properties
        public int ID
        {
            get { return this.id; }
        }

        public string Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// For a name such as "maps/city.bundle" this returns "city": both the directory part and
        /// the last extension are dropped.
        /// </summary>
        public string NameWithoutExtension
        {
            get { return Path.GetFileNameWithoutExtension(this.name); }
        }

        /// <summary>
        /// Includes the leading dot, e.g. ".bundle" for "city.bundle". A name without an extension
        /// gives an empty string, and the coalesce also turns a null result from a null name into
        /// an empty string.
        /// </summary>
        public string Extension
        {
            get { return Path.GetExtension(this.name) ?? string.Empty; }
        }

        public bool IsPlatformSpecific
        {
            get { return this.isPlatformSpecific; }
        }

        public AssetType AssetType
        {
            get { return this.assetType; }
        }

        public int Version
        {
            get { return this.version; }
        }

        public uint CRC
        {
            get { return this.crc; }
        }

        public long Size
        {
            get { return this.size; }
        }

        // Constructors
        internal AssetFile(int id, string name, bool isPlatformSpecific, AssetType assetType)
        {
            this.id = id;
            this.name = name;
            this.isPlatformSpecific = isPlatformSpecific;
            this.assetType = assetType;
        }

        // Public
        internal void SetVersionInfo(int version, uint crc, long size)
        {
            // Called by ContentDatabase with the chosen version entry. It is also called with
            // zeros to clear old version info before versions are applied again.
            this.version = version;
            this.crc = crc;
            this.size = size;
        }

        public override string ToString()
        {
            // Formats the ID, the name and the asset type enum value in parentheses, all inside
            // square brackets.
            return string.Format("[{0}: {1} ({2})]", this.id, this.name, this.assetType);
        }
    }

    /// <summary>
    /// Holds the loaded catalog arrays and the lookup maps built from them. The arrays are what
    /// ResaveDatabase writes and what the GetAll methods return. The maps are derived from the
    /// arrays and must be rebuilt whenever an array is replaced; each Replace method does this for
    /// its own type only.
    /// </summary>
    public sealed class ContentDatabase
    {
        // Constants
        private const string DatabaseFileName = "contentdb.data";
        /// <summary>
        /// The {0} slot takes the compatibility version, so 12 gives contentdb-12.data.
        /// DeleteOldDownloadedContentDatabases fills the slot with * to match every such file.
        /// </summary>
        private const string DatabaseDownloadedFileName = "contentdb-{0}.data";


        // Variables
        private string databasePath;
        /// <summary>
        /// Chooses which asset file version entries apply. Zero turns version application off
        /// entirely.
        /// </summary>
        private readonly int compatibilityVersion;
        /// <summary>
        /// Selects the file format for both loading and resaving: compressed binary when true, JSON
        /// otherwise. A resaved file can therefore be read back with the same setting.
        /// </summary>
        private readonly bool databaseIsCompressed;

        // Database instance
        private bool failedToLoadDatabase = false;
        /// <summary>
        /// Each array is null only until a load method runs. Both LoadDatabase and
        /// LoadEmptyDatabase give the first six arrays at least an empty array, so lookups and the
        /// GetAll methods can use them without null checks.
        /// </summary>
        private Subject[] subjects = null;
        private Course[] courses = null;
        private LearningPath[] learningPaths = null;
        private Content[] contents = null;
        private ResourceAsset[] resourceAssets = null;
        private AssetFile[] assetFiles = null;
        /// <summary>
        /// Raw version entries. InitializeFileVersions sets this to null once it has applied them;
        /// after that, HasAssetFileVersion and GetLatestAssetFileVersion report nothing found.
        /// </summary>
        private AssetFileVersion[] assetFileVersions = null;

        // Lookup tables (can be regenerated)
        private Dictionary<int, Subject> subjectMap;
        private Dictionary<int, Course> courseMap;
        private Dictionary<int, LearningPath> learningPathMap;
        private Dictionary<int, Content> contentMap;
        private Dictionary<string, ResourceAsset> resourceAssetMap;
        private Dictionary<int, AssetFile> assetFileMap;
        /// <summary>
        /// Maps a course's LegacyID to the course. Courses with a null or empty LegacyID are left
        /// out.
        /// </summary>
        private Dictionary<string, Course> legacyCourseMap;


        // Properties
        public string DatabasePath
        {
            get { return this.databasePath; }
            internal set { this.databasePath = value; }
        }

        public int CompatibilityVersion
        {
            get { return this.compatibilityVersion; }
        }

        public bool FailedToLoad
        {
            get { return this.failedToLoadDatabase; }
            internal set { this.failedToLoadDatabase = value; }
        }

        internal static string BundledDatabasePath
        {
            // On Android, Unity's streaming assets path points inside the APK with a jar: prefix.
            // The file helpers below route such paths to the Android asset reader.
            get { return Path.Combine(Application.streamingAssetsPath, DatabaseFileName); }
        }

        internal static string DownloadedDatabasePath
        {
            get {
                // Reads the static compatibility version rather than an instance's, so the path is
                // the same for every ContentDatabase. For example, version 12 gives
                // contentdb-12.data under the persistent data path.
                int compatibilityVersion = ContentCompatibility.CompatibilityVersion;
                string fileName = string.Format(DatabaseDownloadedFileName, compatibilityVersion);
                return Path.Combine(Application.persistentDataPath, fileName);
            }
        }


        // Constructors
        internal ContentDatabase(string databasePath, int compatibilityVersion, bool isCompressed, bool loadEmpty, bool throwOnError)
        {
            this.databasePath = databasePath;
            this.compatibilityVersion = compatibilityVersion;
            this.databaseIsCompressed = isCompressed;

            // An empty database skips file access entirely and counts as a successful load.
            if (loadEmpty) {
                this.failedToLoadDatabase = false;
                LoadEmptyDatabase();
                return;
            }

            // Any exception marks the load as failed, whether from reading, from deserializing, or
            // from building maps (a duplicate ID makes Dictionary.Add throw). The caller then
            // either gets the exception or an empty, usable database.
            try {
                this.failedToLoadDatabase = false;
                LoadDatabase();
            }
            catch (Exception ex) {
                this.failedToLoadDatabase = true;
                // A bare throw rethrows the caught exception with its original stack trace.
                if (throwOnError)
                    throw;

                Debug.LogErrorFormat("[ContentDatabase] The database could not be loaded correctly. Did you move it into the project?\nThe exception message: {0}", ex.Message);
                Debug.LogException(ex);
                // Falling back to empty arrays and maps keeps every lookup working after a failed
                // load; the lookups simply return null.
                LoadEmptyDatabase();
            }
        }


        // Methods
        private void LoadDatabase()
        {
            DataContainer container;

            // The file stream is disposed after deserialization. In the compressed case the
            // decompression stream wrapped around it is disposed first.
            using (Stream stream = OpenFileReadStream(this.databasePath)) {
                if (this.databaseIsCompressed) {
                    using (Stream decompressionStream = Compression.CreateDecompressionStream(stream)) {
                        container = BPack.Deserialize<DataContainer>(decompressionStream);
                    }
                }
                else {
                    container = Json.Deserialize<DataContainer>(stream, false);
                }
            }

            this.subjects = container.subjects;
            this.courses = container.courses;
            this.learningPaths = container.learningPaths;
            this.contents = container.contents;
            this.resourceAssets = container.resourceAssets;
            this.assetFiles = container.assetFiles;
            this.assetFileVersions = container.assetFileVersions;

            // Sections missing from the file deserialize as null. Replacing them with empty arrays
            // keeps the loops below and the public lookups free of null checks.
            if (this.subjects == null)
                this.subjects = new Subject[0];
            if (this.courses == null)
                this.courses = new Course[0];
            if (this.learningPaths == null)
                this.learningPaths = new LearningPath[0];
            if (this.contents == null)
                this.contents = new Content[0];
            if (this.resourceAssets == null)
                this.resourceAssets = new ResourceAsset[0];
            if (this.assetFiles == null)
                this.assetFiles = new AssetFile[0];
            if (this.assetFileVersions == null)
                this.assetFileVersions = new AssetFileVersion[0];

            // Order matters here. The maps are filled first, so every lookup method already
            // answers for all loaded entries when Initialize(this) runs. InitializeFileVersions
            // also resolves file IDs through GetAssetFileByID, which reads assetFileMap.
            RegisterDatabaseEntries();

            InitializeDatabase();
            InitializeFileVersions();
        }

        private void LoadEmptyDatabase()
        {
            // assetFileVersions is not set here, so it stays null in an empty database and the
            // version queries return false.
            this.subjects = new Subject[0];
            this.courses = new Course[0];
            this.learningPaths = new LearningPath[0];
            this.contents = new Content[0];
            this.resourceAssets = new ResourceAsset[0];
            this.assetFiles = new AssetFile[0];

            RegisterDatabaseEntries();
        }

        private void RegisterDatabaseEntries()
        {
            // Each map is presized to its array's length. Dictionary.Add throws on a repeated key,
            // so each ID must be unique within its type, and each non-empty LegacyID must be
            // unique among courses.
            this.subjectMap = new Dictionary<int, Subject>(this.subjects.Length);
            this.courseMap = new Dictionary<int, Course>(this.courses.Length);
            this.learningPathMap = new Dictionary<int, LearningPath>(this.learningPaths.Length);
            this.contentMap = new Dictionary<int, Content>(this.contents.Length);
            this.resourceAssetMap = new Dictionary<string, ResourceAsset>(this.resourceAssets.Length);
            this.assetFileMap = new Dictionary<int, AssetFile>(this.assetFiles.Length);
            this.legacyCourseMap = new Dictionary<string, Course>(this.courses.Length);

            int count = this.subjects.Length;
            for (int i = 0; i < count; i++) {
                Subject entry = this.subjects[i];
                this.subjectMap.Add(entry.ID, entry);
            }

            count = this.courses.Length;
            for (int i = 0; i < count; i++) {
                Course entry = this.courses[i];
                this.courseMap.Add(entry.ID, entry);
                if (!string.IsNullOrEmpty(entry.LegacyID))
                    this.legacyCourseMap.Add(entry.LegacyID, entry);
            }

            count = this.learningPaths.Length;
            for (int i = 0; i < count; i++) {
                LearningPath entry = this.learningPaths[i];
                this.learningPathMap.Add(entry.ID, entry);
            }

            count = this.contents.Length;
            for (int i = 0; i < count; i++) {
                Content entry = this.contents[i];
                this.contentMap.Add(entry.ID, entry);
            }

            count = this.resourceAssets.Length;
            for (int i = 0; i < count; i++) {
                ResourceAsset entry = this.resourceAssets[i];
                this.resourceAssetMap.Add(entry.ID, entry);
            }

            count = this.assetFiles.Length;
            for (int i = 0; i < count; i++) {
                AssetFile entry = this.assetFiles[i];
                this.assetFileMap.Add(entry.ID, entry);
            }
        }

        /// <summary>
        /// Calls Initialize(this) in a fixed order: contents, learning paths, courses, subjects,
        /// then resource assets. ReinitializeDatabase repeats exactly this pass.
        /// </summary>
        private void InitializeDatabase()
        {
            int count = this.contents.Length;
            for (int i = 0; i < count; i++)
                this.contents[i].Initialize(this);

            count = this.learningPaths.Length;
            for (int i = 0; i < count; i++)
                this.learningPaths[i].Initialize(this);

            count = this.courses.Length;
            for (int i = 0; i < count; i++)
                this.courses[i].Initialize(this);

            count = this.subjects.Length;
            for (int i = 0; i < count; i++)
                this.subjects[i].Initialize(this);

            count = this.resourceAssets.Length;
            for (int i = 0; i < count; i++)
                this.resourceAssets[i].Initialize(this);
        }

        /// <summary>
        /// For each asset file, picks the highest applicable version entry and copies its version,
        /// CRC and size into the file. Example with compatibility version 7 on a device platform
        /// named P: a shared file accepts entries with compatibility 7 or 0 whose platform is the
        /// shared name, while a platform-specific file accepts only compatibility-7 entries for P.
        /// If the accepted entries carry versions 3, 5 and 4, the file ends at 5.
        /// </summary>
        private void InitializeFileVersions()
        {
            // With compatibility version zero nothing is applied and the entry array is kept.
            if (this.compatibilityVersion == 0)
                return;

            string platformName = PlatformHelper.GetPlatformName(PlatformHelper.GetAssetPlatform());
            string sharedName = PlatformHelper.GetPlatformName(AssetPlatform.Shared);

            // Select only the version entries that are relevant for this compatibility version
            int count = this.assetFileVersions.Length;
            for (int i = 0; i < count; i++) {
                AssetFileVersion fileVersion = this.assetFileVersions[i];
                // Entries for other compatibility versions are skipped. Entries with compatibility
                // 0 pass this test but are accepted below only for files that are not
                // platform-specific.
                if (fileVersion.CompatibilityVersion != this.compatibilityVersion && fileVersion.CompatibilityVersion != 0)
                    continue;

                AssetFile assetFile = GetAssetFileByID(fileVersion.FileID);
                // A version entry that points to an unknown file ID is logged and skipped rather
                // than failing the load.
                if (assetFile == null) {
                    Debug.LogErrorFormat("[ContentDatabase] Failed to find file [{0}] which was referenced for a file version.", fileVersion.FileID);
                    continue;
                }

                // Platform matching
                if (assetFile.IsPlatformSpecific) {
                    // Platform specific files only use versions of a compatibility version
                    if (fileVersion.CompatibilityVersion == 0)
                        continue;
                    if (!string.Equals(fileVersion.Platform, platformName))
                        continue;
                }
                else if (!string.Equals(fileVersion.Platform, sharedName)) {
                    continue;
                }

                // The comparison is strictly greater, so among entries with equal versions the
                // first one in the array wins. An entry with version 0 or below never applies to a
                // file still at 0.
                if (fileVersion.Version > assetFile.Version)
                    assetFile.SetVersionInfo(fileVersion.Version, fileVersion.CRC, fileVersion.Size);
            }

            this.assetFileVersions = null;

            // Make sure that we found a version for all files
            count = this.assetFiles.Length;
            for (int i = 0; i < count; i++) {
                // A file still at version 0 matched no entry: either none exist for it, or all
                // were filtered out by compatibility or platform.
                if (this.assetFiles[i].Version == 0)
                    Debug.LogErrorFormat("[ContentDatabase] The file [{0}][{1}] has no versions.", this.assetFiles[i].ID, this.assetFiles[i].Name);
            }
        }

        /// <summary>
        /// Paths with the jar: prefix on Android lie inside the APK, where File.OpenRead cannot
        /// reach them, so they go through the Android asset reader. All other paths use the normal
        /// file system.
        /// </summary>
        private static Stream OpenFileReadStream(string filePath)
        {
            // Android optimization
            if (Application.platform == RuntimePlatform.Android && filePath.StartsWith("jar:"))
                return CalmAndroid.AndroidAssets.OpenFileRead(filePath);
            return File.OpenRead(filePath);
        }

        private static bool FileExists(string filePath)
        {
            // Android optimization
            if (Application.platform == RuntimePlatform.Android && filePath.StartsWith("jar:"))
                return CalmAndroid.AndroidAssets.FileExists(filePath);
            return File.Exists(filePath);
        }


        // Internal
        internal void ReinitializeDatabase()
        {
            // Re-runs Initialize(this) on every entity but does not rebuild any map. Any Replace
            // calls should therefore come first, so that Initialize sees the new maps.
            InitializeDatabase();
        }

        internal void ResaveDatabase()
        {
            // Writing to a side file first means a serialization failure leaves the existing
            // database file untouched. The finally block removes the side file whether the save
            // succeeds or fails.
            string tmpFilePath = this.databasePath + ".tmp";

            try
            {
                // Packs the current in-memory arrays, including any swapped in by the Replace
                // methods, in the same layout LoadDatabase reads.
                DataContainer container = new DataContainer() {
                    subjects = this.subjects,
                    courses = this.courses,
                    learningPaths = this.learningPaths,
                    contents = this.contents,
                    resourceAssets = this.resourceAssets,
                    assetFiles = this.assetFiles,
                    assetFileVersions = this.assetFileVersions
                };

                using (FileStream stream = File.Create(tmpFilePath)) {
                    if (this.databaseIsCompressed) {
                        using (Stream compressionStream = Compression.CreateCompressionStream(stream)) {
                            BPack.Serialize(container, compressionStream);
                        }
                    }
                    else {
                        Json.Serialize(container, stream, true);
                    }
                }

                // Copies with overwrite rather than moving, since File.Move with two arguments
                // fails when the target file already exists.
                File.Copy(tmpFilePath, this.databasePath, true);
            }
            finally
            {
                File.Delete(tmpFilePath);
            }
        }

        internal void ReplaceAssetFiles(AssetFile[] assetFiles)
        {
            // A null argument becomes an empty array. Version info is not applied here; a
            // following ReplaceAssetFileVersions resets it and applies it again over these new
            // files through the rebuilt map.
            this.assetFiles = assetFiles ?? new AssetFile[0];

            this.assetFileMap = new Dictionary<int, AssetFile>(this.assetFiles.Length);
            int count = this.assetFiles.Length;
            for (int i = 0; i < count; i++) {
                AssetFile entry = this.assetFiles[i];
                this.assetFileMap.Add(entry.ID, entry);
            }
        }

        internal void ReplaceAssetFileVersions(AssetFileVersion[] assetFileVersions)
        {
            // A null argument becomes an empty array. Every file's version is reset to zero first,
            // because InitializeFileVersions only raises versions and would otherwise keep values
            // from the old entries. With compatibility version 0 the files stay at zero.
            this.assetFileVersions = assetFileVersions ?? new AssetFileVersion[0];

            // Clear previously set file version info
            int count = this.assetFiles.Length;
            for (int i = 0; i < count; i++)
                this.assetFiles[i].SetVersionInfo(0, 0, 0L);

            InitializeFileVersions();
        }

        internal void ReplaceContents(Content[] contents)
        {
            // Only the content map is rebuilt. Entities are not initialized again until
            // ReinitializeDatabase runs.
            this.contents = contents ?? new Content[0];

            this.contentMap = new Dictionary<int, Content>(this.contents.Length);
            int count = this.contents.Length;
            for (int i = 0; i < count; i++) {
                Content entry = this.contents[i];
                this.contentMap.Add(entry.ID, entry);
            }
        }

        internal void ReplaceCourses(Course[] courses)
        {
            // Both course maps are rebuilt together, so ID and legacy lookups stay in step with
            // the new array.
            this.courses = courses ?? new Course[0];

            this.courseMap = new Dictionary<int, Course>(this.courses.Length);
            this.legacyCourseMap = new Dictionary<string, Course>(this.courses.Length);
            int count = this.courses.Length;
            for (int i = 0; i < count; i++) {
                Course entry = this.courses[i];
                this.courseMap.Add(entry.ID, entry);
                if (!string.IsNullOrEmpty(entry.LegacyID))
                    this.legacyCourseMap.Add(entry.LegacyID, entry);
            }
        }

        internal void ReplaceLearningPaths(LearningPath[] learningPaths)
        {
            // As with the other Replace methods, null becomes an empty array and a duplicate ID
            // makes Add throw partway through the rebuild.
            this.learningPaths = learningPaths ?? new LearningPath[0];

            this.learningPathMap = new Dictionary<int, LearningPath>(this.learningPaths.Length);
            int count = this.learningPaths.Length;
            for (int i = 0; i < count; i++) {
                LearningPath entry = this.learningPaths[i];
                this.learningPathMap.Add(entry.ID, entry);
            }
        }

        internal void ReplaceSubjects(Subject[] subjects)
        {
            // Only the subject map is rebuilt; the subjects are not initialized again here.
            this.subjects = subjects ?? new Subject[0];

            this.subjectMap = new Dictionary<int, Subject>(this.subjects.Length);
            int count = this.subjects.Length;
            for (int i = 0; i < count; i++) {
                Subject entry = this.subjects[i];
                this.subjectMap.Add(entry.ID, entry);
            }
        }

        internal void ReplaceResourceAssets(ResourceAsset[] resourceAssets)
        {
            // Resource assets are keyed by string ID, so lookups on this map are exact,
            // case-sensitive matches.
            this.resourceAssets = resourceAssets ?? new ResourceAsset[0];

            this.resourceAssetMap = new Dictionary<string, ResourceAsset>(this.resourceAssets.Length);
            int count = this.resourceAssets.Length;
            for (int i = 0; i < count; i++) {
                ResourceAsset entry = this.resourceAssets[i];
                this.resourceAssetMap.Add(entry.ID, entry);
            }
        }

        /// <summary>
        /// Keeps only the file for the current compatibility version. With version 12, for example,
        /// the pattern contentdb-*.data matches both contentdb-11.data and contentdb-12.data, and
        /// only the first is deleted.
        /// </summary>
        internal static void DeleteOldDownloadedContentDatabases()
        {
            string filePath = DownloadedDatabasePath;
            string directoryPath = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(directoryPath))
                return;

            string fileName = Path.GetFileName(filePath);
            string filePattern = string.Format(DatabaseDownloadedFileName, "*");

            string[] filePaths = Directory.GetFiles(directoryPath, filePattern);
            int count = filePaths.Length;
            for (int i = 0; i < count; i++) {
                string currentFileName = Path.GetFileName(filePaths[i]);
                if (string.Equals(currentFileName, fileName))
                    continue;

                File.Delete(filePaths[i]);
                Debug.LogFormat("Deleted an old downloaded content database: {0}", currentFileName);
            }
        }

        /// <summary>
        /// Copies the bundled database to the downloaded path and returns true if it did. Outside
        /// the editor, an existing downloaded file is kept when its last write time is at or after
        /// the content build date, both compared in UTC. In the editor the copy always happens.
        /// </summary>
        internal static bool ExtractBundledDatabase()
        {
            string bundledFilePath = BundledDatabasePath;
            string filePath = DownloadedDatabasePath;

            // Outside the editor, only extract the bundled database
            // if it is newer than the extracted database
            if (!Application.isEditor) {
                FileInfo fileInfo = new FileInfo(filePath);
                if (fileInfo.Exists) {
                    DateTime fileExtractedWrite = fileInfo.LastWriteTimeUtc;
                    DateTime bundledBuildTime = ContentBuildInfo.BuildDate.ToUniversalTime();
                    if (bundledBuildTime <= fileExtractedWrite) {
                        Debug.LogFormat("The downloaded content database is newer than the bundled database.");
                        return false;
                    }
                }
            }

            // The target folder is created if absent, since both the extraction and File.Copy need
            // it to exist.
            string directoryPath = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(directoryPath))
                Directory.CreateDirectory(directoryPath);

            // On Android, we need to extract the database from the APK
            if (Application.platform == RuntimePlatform.Android && bundledFilePath.StartsWith("jar:")) {
                if (!CalmAndroid.AndroidAssets.FileExists(bundledFilePath)) {
                    Debug.LogWarningFormat("Unable to find a bundled content database at: {0}", bundledFilePath);
                    return false;
                }

                CalmAndroid.AndroidAssets.FileExtract(bundledFilePath, filePath);
                Debug.LogFormat("Extracted the bundled content database.");
                return true;
            }

            if (!File.Exists(bundledFilePath)) {
                Debug.LogWarningFormat("Unable to find a bundled content database at: {0}", bundledFilePath);
                return false;
            }

            // Overwrites any existing downloaded database; the date check above has already
            // allowed this.
            File.Copy(bundledFilePath, filePath, true);
            Debug.LogFormat("Extracted the bundled content database.");
            return true;
        }

        // Public
        public Subject GetSubjectByID(int subjectID)
        {
            Subject subject;
            // Returns null rather than throwing for an unknown ID. The other ID lookups below
            // follow the same pattern.
            if (this.subjectMap.TryGetValue(subjectID, out subject))
                return subject;
            return null;
        }

        public Course GetCourseByID(int courseID)
        {
            Course course;
            if (this.courseMap.TryGetValue(courseID, out course))
                return course;
            return null;
        }

        public Course GetCourseByLegacyID(string courseID)
        {
            // Checked explicitly because the map lookup needs a non-null key.
            if (courseID == null)
                throw new ArgumentNullException("courseID");

            Course course;
            if (this.legacyCourseMap.TryGetValue(courseID, out course))
                return course;
            return null;
        }

        public LearningPath GetLearningPathByID(int learningPathID)
        {
            LearningPath learningPath;
            if (this.learningPathMap.TryGetValue(learningPathID, out learningPath))
                return learningPath;
            return null;
        }

        public Content GetContentByID(int contentID)
        {
            Content content;
            if (this.contentMap.TryGetValue(contentID, out content))
                return content;
            return null;
        }

        public ResourceAsset GetResourceAssetByID(string resourceAssetID)
        {
            ResourceAsset resourceAsset;
            // A null ID makes TryGetValue throw ArgumentNullException.
            if (this.resourceAssetMap.TryGetValue(resourceAssetID, out resourceAsset))
                return resourceAsset;
            return null;
        }

        public AssetFile GetAssetFileByID(int fileID)
        {
            AssetFile assetFile;
            if (this.assetFileMap.TryGetValue(fileID, out assetFile))
                return assetFile;
            return null;
        }

        /// <summary>
        /// Unlike the map lookups, this scans the array and compares names ordinally while ignoring
        /// case, returning the first match. "City.Bundle" therefore finds "city.bundle", and the
        /// cost grows with the number of files.
        /// </summary>
        public AssetFile GetAssetFileByName(string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            int count = this.assetFiles.Length;
            for (int i = 0; i < count; i++) {
                if (string.Equals(this.assetFiles[i].Name, fileName, StringComparison.OrdinalIgnoreCase))
                    return this.assetFiles[i];
            }
            return null;
        }

        /// <summary>
        /// Requires an exact compatibility version match, without the fallback to compatibility 0
        /// that is used when versions are applied. It stops at the first entry for the file and
        /// platform.
        /// </summary>
        public bool HasAssetFileVersion(int fileID, AssetPlatform platform, int compatibilityVersion)
        {
            if (this.assetFileVersions == null)
                return false;

            bool result = false;
            string platformName = PlatformHelper.GetPlatformName(platform);

            int count = this.assetFileVersions.Length;
            for (int i = 0; i < count; i++) {
                AssetFileVersion fileVersion = this.assetFileVersions[i];
                if (fileVersion.FileID != fileID)
                    continue;

                if (fileVersion.CompatibilityVersion != compatibilityVersion)
                    continue;

                if (!string.Equals(fileVersion.Platform, platformName))
                    continue;

                result = true;
                break;
            }
            return result;
        }

        /// <summary>
        /// Returns 0 when no entry matches.
        /// </summary>
        public int GetLatestAssetFileVersion(int fileID, AssetPlatform platform, int compatibilityVersion)
        {
            AssetFileVersion latestVersion;
            if (GetLatestAssetFileVersion(fileID, platform, compatibilityVersion, out latestVersion))
                return latestVersion.Version;
            return 0;
        }

        /// <summary>
        /// Keeps the highest version across matching entries; for example, versions 3, 5 and 4 for
        /// the same file, platform and compatibility version yield 5. An entry is taken only when
        /// its version exceeds the current result's, starting from a freshly constructed
        /// AssetFileVersion. When the method returns false, result still holds that default value.
        /// </summary>
        public bool GetLatestAssetFileVersion(int fileID, AssetPlatform platform, int compatibilityVersion, out AssetFileVersion result)
        {
            result = new AssetFileVersion();
            if (this.assetFileVersions == null)
                return false;

            bool foundVersion = false;
            string platformName = PlatformHelper.GetPlatformName(platform);

            int count = this.assetFileVersions.Length;
            for (int i = 0; i < count; i++) {
                AssetFileVersion fileVersion = this.assetFileVersions[i];
                if (fileVersion.FileID != fileID)
                    continue;
                if (fileVersion.CompatibilityVersion != compatibilityVersion)
                    continue;
                // This cheap integer test runs before the string comparison; the order does not
                // change which entry wins.
                if (fileVersion.Version <= result.Version)
                    continue;
                if (!string.Equals(fileVersion.Platform, platformName))
                    continue;

                result = fileVersion;
                foundVersion = true;
            }
            return foundVersion;
        }

        /// <summary>
        /// The arrays are returned as they are, not copied. Changing their elements alters the
        /// database, while the lookup maps stay as they were built.
        /// </summary>
        public Subject[] GetAllSubjects()
        {
            return this.subjects;
        }

        public Course[] GetAllCourses()
        {
            return this.courses;
        }

        public LearningPath[] GetAllLearningPaths()
        {
            return this.learningPaths;
        }

        public Content[] GetAllContents()
        {
            return this.contents;
        }

        public ResourceAsset[] GetAllResourceAssets()
        {
            return this.resourceAssets;
        }

        public AssetFile[] GetAllAssetFiles()
        {
            return this.assetFiles;
        }

        public AssetFileVersion[] GetAllAssetFileVersions()
        {
            // Null once versions have been applied for a nonzero compatibility version, and also
            // in an empty database.
            return this.assetFileVersions;
        }
    }
}
