/*
 * Keeps local database files in step with a remote JSON index: CheckForUpdates fetches the index
 * over HTTP, and ReadDatabaseIndex picks each database's entry for the current compatibility
 * version. It starts a Backend asset download wherever the index hash differs from the SHA-256 of
 * the local file. Each download lands in a temporary cache file, is optionally validated by a
 * callback, then replaces the local file and is re-hashed. State is static and shared: the
 * built-in "content" database, created on first use of the class, plus databases added through
 * RegisterDatabase. A database is only considered if it is registered before the index response is
 * handled.
 */
using BackendAPI;
using CalmWeb;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Utils;

namespace LibraryContent.Database
{
    public static class ContentDatabaseDownloader
    {
        // Constants
        private const string DefaultDatabaseIndexURL = "https://content-cdn.example/content_db.index";


        // Adapters
        public delegate bool ValidateDownloadedDatabaseCallback(string databaseName, string temporaryDatabasePath, string finalDatabasePath);


        // Types
        private sealed class DownloadableDatabase
        {
            // Variables
            private readonly string databaseName;
            private readonly string databasePath;
            private readonly ValidateDownloadedDatabaseCallback validateCallback;
            /// <summary>
            /// Lowercase-or-uppercase hex of the local file's SHA-256 as produced by HexUtils, or
            /// null when the file does not exist, which makes NeedsUpdate report an update for any
            /// valid index entry.
            /// </summary>
            private string databaseHash;
            /// <summary>
            /// Set by UpdateDatabase and read later by OnDatabaseDownloadDone, so it must stay
            /// unchanged while a download is in flight.
            /// </summary>
            private string temporaryDownloadPath;
            /// <summary>
            /// True from the start of UpdateDatabase until its download callback runs, whatever the
            /// outcome.
            /// </summary>
            private bool isUpdatingDatabase;

            // Public
            public string DatabaseName
            {
                get { return this.databaseName; }
            }

            public bool IsUpdatingDatabase
            {
                get { return this.isUpdatingDatabase; }
            }

            // Public
            public DownloadableDatabase(string databaseName, string databasePath, ValidateDownloadedDatabaseCallback validateCallback)
            {
                this.databaseName = databaseName;
                this.databasePath = databasePath;
                this.validateCallback = validateCallback;

                // Hashing happens here, so a large local file is read in full when the object is
                // built.
                UpdateDatabaseInfo();
            }

            // Private
            private void UpdateDatabaseInfo()
            {
                // Hash the local database
                FileInfo databaseInfo = new FileInfo(this.databasePath);
                if (databaseInfo.Exists) {
                    byte[] hash;
                    using (FileStream stream = File.OpenRead(this.databasePath))
                        hash = HashUtils.ComputeSHA256(stream);
                    this.databaseHash = HexUtils.BytesToHex(hash);
                }
                else {
                    this.databaseHash = null;
                }
            }

            /// <summary>
            /// Entries with a non-positive file ID or version, or no hash, are ignored. Otherwise
            /// the comparison is ordinal and case-sensitive, so the index hash must use the same
            /// hex form as BytesToHex. For example, a missing local file gives null, which never
            /// equals a real hash.
            /// </summary>
            internal bool NeedsUpdate(ContentDatabaseIndex.DatabaseInfo databaseInfo)
            {
                // Check if the data is valid
                if (databaseInfo.FileID <= 0 || databaseInfo.Version <= 0 || databaseInfo.Hash == null)
                    return false;

                // If the file exist but the hashes differ then we need to update
                return !string.Equals(databaseInfo.Hash, this.databaseHash);
            }

            /// <summary>
            /// The download is asynchronous; OnDatabaseDownloadDone receives this instance back as
            /// user data and finishes the replacement.
            /// </summary>
            internal void UpdateDatabase(Session session, int fileID, int fileVersion)
            {
                this.isUpdatingDatabase = true;

                // Generate a temporary download path
                string tmpFileName = string.Format("{0}_db_update.tmp", this.databaseName);
                string tmpCacheDirectory = Path.GetFullPath(Application.temporaryCachePath);
                // The name-based file lets a leftover from an interrupted run be found and removed
                // below before writing again.
                this.temporaryDownloadPath = Path.Combine(tmpCacheDirectory, tmpFileName);

                // Make sure the temporary cache directory exist
                if (!Directory.Exists(tmpCacheDirectory))
                    Directory.CreateDirectory(tmpCacheDirectory);

                // Delete old temporary file (if any left behind)
                if (File.Exists(this.temporaryDownloadPath))
                    File.Delete(this.temporaryDownloadPath);

                // Start the download
                Assets.DownloadFile(session, BackendAPI.AssetPlatform.Shared, fileID, fileVersion, this.temporaryDownloadPath, OnDatabaseDownloadDone, this);
            }

            /// <summary>
            /// The flag is cleared first so IsUpdatingDatabase turns false even on failure or when
            /// an exception occurs while replacing the file.
            /// </summary>
            internal void OnDatabaseDownloadDone(APIRequest apiRequest, object userData)
            {
                this.isUpdatingDatabase = false;

                if (!apiRequest.IsSuccessful) {
                    Debug.LogErrorFormat("Failed to downloaded the {0} database due to error: {1}", this.databaseName, apiRequest.Error);
                    return;
                }

                try {
                    if (this.validateCallback != null) {
                        // A false result leaves the local file untouched. The callback may itself
                        // move the temporary file into place, which is why its existence is
                        // checked before copying.
                        if (this.validateCallback(this.databaseName, this.temporaryDownloadPath, this.databasePath)) {
                            if (File.Exists(this.temporaryDownloadPath))
                                File.Copy(this.temporaryDownloadPath, this.databasePath, true);

                            Debug.LogFormat("Successfully downloaded and replaced the {0} database.", this.databaseName);
                        }
                    }
                    else {
                        // Without a validator the downloaded file overwrites the local one as is.
                        File.Copy(this.temporaryDownloadPath, this.databasePath, true);
                        Debug.LogFormat("Successfully downloaded and replaced the {0} database.", this.databaseName);
                    }

                    // Re-hashing here makes the next check compare against whatever file now sits
                    // at the final path. After a rejected download this is still the previous
                    // file.
                    UpdateDatabaseInfo();
                }
                catch (Exception ex) {
                    Debug.LogErrorFormat("An exception occured when updating the {0} database.\nSee below for more details.", this.databaseName);
                    Debug.LogException(ex);
                }
                finally {
                    // Cleanup runs on success, rejection and exceptions alike, so only the final
                    // path keeps the data.
                    if (File.Exists(this.temporaryDownloadPath))
                        File.Delete(this.temporaryDownloadPath);
                }
            }
        }


        // Properties
        public static string DatabaseIndexUrl
        {
            get
            {
                return databaseIndexUrl;
            }
            // Null or empty resets to the built-in default rather than storing an unusable URL.
            set
            {
                if (!string.IsNullOrEmpty(value))
                    databaseIndexUrl = value;
                else
                    databaseIndexUrl = DefaultDatabaseIndexURL;
            }
        }

        public static bool IsCheckingForUpdates
        {
            get { return isCheckingForUpdates; }
        }

        /// <summary>
        /// True while the main database or any registered one has a download pending. This is
        /// separate from IsCheckingForUpdates, which only covers fetching the index.
        /// </summary>
        public static bool IsUpdatingDatabase
        {
            get
            {
                if (mainDatabase.IsUpdatingDatabase)
                    return true;

                bool result = false;
                int count = databaseList.Count;
                for (int i = 0; i < count; i++) {
                    if (databaseList[i].IsUpdatingDatabase) {
                        result = true;
                        break;
                    }
                }
                return result;
            }
        }


        // Variables
        private static bool isCheckingForUpdates = false;

        /// <summary>
        /// Read each time DownloadDatabaseIndex runs, so a change affects the next check only.
        /// </summary>
        private static string databaseIndexUrl = DefaultDatabaseIndexURL;

        private static DownloadableDatabase mainDatabase = null;
        /// <summary>
        /// Lists registered databases in registration order, the order they are checked in
        /// ReadDatabaseIndex.
        /// </summary>
        private static List<DownloadableDatabase> databaseList = new List<DownloadableDatabase>();
        /// <summary>
        /// Keyed by lowercased name to reject duplicates. The main "content" database is not stored
        /// here, so it is not part of that check.
        /// </summary>
        private static Dictionary<string, DownloadableDatabase> databaseMap = new Dictionary<string, DownloadableDatabase>();


        // Constructors
        static ContentDatabaseDownloader()
        {
            // Create the main content database download
            string databasePath = ContentDatabase.DownloadedDatabasePath;
            // ValidateContentDatabase both installs the file and swaps the live database, so the
            // main database is never copied over blindly.
            mainDatabase = new DownloadableDatabase("content", databasePath, ValidateContentDatabase);
        }


        // Private
        private static void DownloadDatabaseIndex()
        {
            IWebRequest webRequest = WebRequest.CreateRequest("GET", databaseIndexUrl);
            webRequest.Done += OnDatabaseIndexDone;
            webRequest.Send();
        }

        /// <summary>
        /// The finally makes sure the in-progress flag is released even if parsing or starting a
        /// download throws, so later CheckForUpdates calls are not blocked.
        /// </summary>
        private static void OnDatabaseIndexDone(IWebRequest webRequest)
        {
            try {
                ReadDatabaseIndex(webRequest);
            }
            finally {
                isCheckingForUpdates = false;
            }
        }

        private static void ReadDatabaseIndex(IWebRequest webRequest)
        {
            // Transport errors and HTTP status errors are reported separately. In both cases
            // nothing is downloaded.
            if (webRequest.IsError) {
                Debug.LogErrorFormat("Failed to download content database index due to error: {0}", webRequest.IsError);
                return;
            }

            if (webRequest.IsStatusError) {
                Debug.LogErrorFormat("Failed to download content database index due to response code: {0}", webRequest.StatusCode);
                return;
            }

            // Downloads go through the Backend asset API, which needs a session; without one the
            // index is read but nothing updates.
            Session session = Session.DefaultSession;
            if (session == null) {
                Debug.LogWarningFormat("The content database could not be updated without a Backend session.");
                return;
            }

            ContentDatabaseIndex databaseIndex;
            if (Json.TryDeserialize(WebRequest.GetText(webRequest), false, out databaseIndex)) {
                ContentDatabaseIndex.DatabaseInfo downloadInfo;

                int compatibilityVersion = ContentCompatibility.CompatibilityVersion;
                // The main database uses the unnamed entry for the compatibility version, while
                // registered databases below look up their entry by name.
                if (databaseIndex.GetDatabaseInfo(compatibilityVersion, out downloadInfo)) {
                    if (mainDatabase.NeedsUpdate(downloadInfo)) {
                        Debug.LogFormat("The content database needs to be updated.");
                        mainDatabase.UpdateDatabase(session, downloadInfo.FileID, downloadInfo.Version);
                    }
                    else {
                        Debug.LogFormat("The content database is up to date.");
                    }
                }
                else {
                    Debug.LogFormat("The content database index did not contain information for compatibility version: {0}", compatibilityVersion);
                }

                // Each registered database is checked and updated independently, so one missing
                // entry does not stop the others.
                int count = databaseList.Count;
                for (int i = 0; i < count; i++) {
                    DownloadableDatabase database = databaseList[i];
                    string databaseName = database.DatabaseName;

                    if (databaseIndex.GetDatabaseInfo(compatibilityVersion, databaseName, out downloadInfo)) {
                        if (database.NeedsUpdate(downloadInfo)) {
                            Debug.LogFormat("The {0} database needs to be updated.", databaseName);
                            database.UpdateDatabase(session, downloadInfo.FileID, downloadInfo.Version);
                        }
                        else {
                            Debug.LogFormat("The {0} database is up to date.", databaseName);
                        }
                    }
                    else {
                        Debug.LogFormat("The content database index did not contain information for {0} database and compatibility version: {1}", databaseName, compatibilityVersion);
                    }
                }
            }
            else {
                Debug.LogErrorFormat("Failed to deserialize content database index.");
            }
        }

        /// <summary>
        /// Loads the temporary file as a compressed ContentDatabase with throwing disabled, and
        /// judges it only by FailedToLoad. On success it moves the file itself and repoints the
        /// loaded instance to the final path before handing it to ContentApplication, so the
        /// running app uses the new data without reloading.
        /// </summary>
        private static bool ValidateContentDatabase(string databaseName, string temporaryDatabasePath, string finalDatabasePath)
        {
            int compatibilityVersion = ContentCompatibility.CompatibilityVersion;

            // Create a new database instance based to the temporary file
            ContentDatabase tmpContentDatabase = new ContentDatabase(
                temporaryDatabasePath,
                compatibilityVersion,
                isCompressed: true,
                loadEmpty: false,
                throwOnError: false
            );

            // Only update if the database loaded successfully
            if (!tmpContentDatabase.FailedToLoad) {
                // Copy the new database and set the database path to the final
                File.Copy(temporaryDatabasePath, finalDatabasePath, true);
                // Removing the temporary file here makes the caller's existence check skip its own
                // copy.
                File.Delete(temporaryDatabasePath);
                tmpContentDatabase.DatabasePath = finalDatabasePath;

                // Replace the global content database
                ContentApplication.ReplaceContentDatabase(tmpContentDatabase);

                // True tells OnDatabaseDownloadDone to log success. The copy has already been done
                // here.
                return true;
            }
            else {
                Debug.LogErrorFormat("The updated content database failed to load. Still using the previous version of the database.");
                return false;
            }
        }


        // Public
        public static void CheckForUpdates()
        {
            // A zero version means no compatible index entry could be chosen, so the check is
            // refused up front.
            if (ContentCompatibility.CompatibilityVersion == 0) {
                Debug.LogWarning("Unable to check for content database updates without a compatibility version.");
                return;
            }

            // Only one index request may be outstanding. The flag is cleared when
            // OnDatabaseIndexDone finishes.
            if (isCheckingForUpdates) {
                Debug.LogWarning("Unable to check for content database updates more than once at the same time.");
                return;
            }

            isCheckingForUpdates = true;

            DownloadDatabaseIndex();
        }

        public static void RegisterDatabase(string databaseName, string databasePath, ValidateDownloadedDatabaseCallback validateCallback)
        {
            if (databaseName == null)
                throw new ArgumentNullException("databaseName");
            if (databasePath == null)
                throw new ArgumentNullException("databasePath");

            // Names are lowercased before the duplicate check and before being used for index
            // lookups, so "Items" and "items" count as the same database.
            databaseName = databaseName.ToLowerInvariant();
            if (databaseMap.ContainsKey(databaseName))
                throw new InvalidOperationException(string.Format("A database with then name already exists: {0}", databaseName));

            DownloadableDatabase databaseDownload = new DownloadableDatabase(databaseName, databasePath, validateCallback);
            databaseMap.Add(databaseName, databaseDownload);
            databaseList.Add(databaseDownload);
        }
    }
}
