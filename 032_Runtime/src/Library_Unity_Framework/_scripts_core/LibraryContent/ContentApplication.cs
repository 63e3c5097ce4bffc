/*
 * Static access point that builds the shared content services and forwards calls to host-supplied
 * implementations. The static constructor runs once before any member is used, so even a first
 * call to SetImplementation triggers it: it clears old downloaded databases, extracts the bundled
 * one, loads the database and then creates the cache, downloader, icon manager and rewards. Until
 * the host registers its three implementations, every wrapper falls back to a default value or a
 * debug log.
 */
using System;
using System.IO;
using LibraryContent.Database;
using UnityEngine;

namespace LibraryContent
{
    /// <summary>
	/// Public access points for use by Content Applications.
    /// </summary>
    public static class ContentApplication
    {
        #region Fields

        /// <summary>
        /// These three stay null until the matching Set method is called; every member that uses
        /// them checks for null first.
        /// </summary>
        private static IContentApplication applicationInterface;
        private static IContentEventHandler contentEventHandler;
        private static IContentControl contentControlInterface;
        private static ContentStartupParameters contentStartupParameters;
        private static ContentDatabase contentDatabase;
        private static ContentCache contentCache;
        private static ContentAssetFileDownloader assetDownloader;
        private static IconManager iconManager;
        private static ContentRewards contentRewards;

        #endregion

        #region Properties

        /// <summary>
        /// Without a host implementation the overlay is reported as shown.
        /// </summary>
        public static bool IsOverlayShown
        {
            get
            {
                if (applicationInterface == null)
                {
                    return true;
                }
                else
                {
                    return applicationInterface.IsOverlayShown;
                }
            }
        }

        /// <summary>
        /// Reads true and ignores writes when no host implementation is set.
        /// </summary>
        public static bool IsContentFinishedLoading
        {
            get
            {
                if (applicationInterface == null)
                {
                    return true;
                }
                else
                {
                    return applicationInterface.IsContentFinishedLoading;
                }
            }
            set
            {
                if (applicationInterface != null)
                {
                    applicationInterface.IsContentFinishedLoading = value;
                }
            }
        }

        /// <summary>
        /// Falls back to two-page loading without a host.
        /// </summary>
        public static BookPageLoadTypes BookPageLoadType
        {
            get
            {
                if (applicationInterface == null)
                {
                    return BookPageLoadTypes.TwoPages;
                }
                else
                {
                    return applicationInterface.BookPageLoadType;
                }
            }
        }

        /// <summary>
        /// Null without a host, so callers must handle a missing store.
        /// </summary>
        public static IContentUserDataStore ContentUserDataStore
        {
            get
            {
                if (applicationInterface == null)
                {
                    return null;
                }
                else
                {
                    return applicationInterface.ContentUserDataStore;
                }
            }
        }

        public static ContentStartupParameters ContentStartupParameters
        {
            get
            {
                return contentStartupParameters;
            }
        }

        /// <summary>
        /// Returns whichever database is current; a reference taken earlier keeps pointing at the
        /// old object after ReplaceContentDatabase.
        /// </summary>
        public static ContentDatabase ContentDatabase
        {
            get
            {
                return contentDatabase;
            }
        }

        public static ContentCache ContentCache
        {
            get
            {
                return contentCache;
            }
        }

        public static ContentAssetFileDownloader AssetDownloader
        {
            get
            {
                return assetDownloader;
            }
        }

        public static IconManager IconManager
        {
            get
            {
                return iconManager;
            }
        }

        public static ContentRewards ContentRewards
        {
            get
            {
                return contentRewards;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The order matters: the database must exist before IconManager is given it, and the cache
        /// before the downloader and icon manager that take it. An exception here leaves the type
        /// unusable, as later accesses throw TypeInitializationException.
        /// </summary>
        static ContentApplication()
        {
            ContentDatabase.DeleteOldDownloadedContentDatabases();
            ContentDatabase.ExtractBundledDatabase();
            // The success result of loading is not used here.
            LoadContentDatabase();

            contentStartupParameters = new ContentStartupParameters();

            contentCache = new ContentCache();
            assetDownloader = new ContentAssetFileDownloader(contentCache);

            iconManager = new IconManager(contentDatabase, contentCache, assetDownloader);

            contentRewards = new ContentRewards();
        }

        /// <summary>
        /// Always assigns contentDatabase; returns false when the file is missing or the database
        /// reports FailedToLoad, and only the missing case is logged.
        /// </summary>
        private static bool LoadContentDatabase()
        {
            int compatibilityVersion = ContentCompatibility.CompatibilityVersion;
            string downloadedDatabasePath = ContentDatabase.DownloadedDatabasePath;
            if (File.Exists(downloadedDatabasePath))
            {
                contentDatabase = new ContentDatabase(downloadedDatabasePath, compatibilityVersion, true, false, false);
                return !contentDatabase.FailedToLoad;
            }
            else
            {
                // Uses the same path but a different fourth constructor argument than the
                // existing-file case.
                contentDatabase = new ContentDatabase(downloadedDatabasePath, compatibilityVersion, true, true, false);
                Debug.LogWarningFormat("There was no content database bundled with this application, and none had been downloaded. So an empty content database is used.\n" +
                                       "Searched path: {0}", downloadedDatabasePath);
                return false;
            }
        }

        /// <summary>
        /// Rejects null; only the static field is swapped, and the objects created in the static
        /// constructor are not rebuilt.
        /// </summary>
        internal static void ReplaceContentDatabase(ContentDatabase contentDatabase)
        {
            if (contentDatabase == null)
            {
                throw new ArgumentNullException("contentDatabase");
            }

            ContentApplication.contentDatabase = contentDatabase;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Scan events are silently dropped when no event handler is registered, as are coordinates
        /// below.
        /// </summary>
        internal static void OnScannedOID(uint oid)
        {
            if (contentEventHandler != null)
            {
                contentEventHandler.OnScannedOID(oid);
            }
        }

        internal static void OnScannedCoordinate(Vector2 coord)
        {
            if (contentEventHandler != null)
            {
                contentEventHandler.OnScannedCoordinate(coord);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Without a host this only logs and returns false; HideOverlay below behaves the same way.
        /// </summary>
        public static bool ShowOverlay()
        {
            bool shown = false;
            if (applicationInterface != null)
            {
                shown = applicationInterface.ShowOverlay();
            }
            else
            {
                Debug.Log("ContentApplication.ShowOverlay()");
            }

            return shown;
        }

        public static bool HideOverlay()
        {
            bool hidden = false;
            if (applicationInterface != null)
            {
                hidden = applicationInterface.HideOverlay();
            }
            else
            {
                Debug.Log("ContentApplication.HideOverlay()");
            }

            return hidden;
        }

        public static string GetPersistentDataPath(string filePath)
        {
            string persistentDataPath;
            if (applicationInterface != null)
            {
                persistentDataPath = applicationInterface.GetPersistentDataPath(filePath);
            }
            else
            {
                string basePath = Application.persistentDataPath;
                // Path.Combine returns filePath unchanged when it is already rooted.
                persistentDataPath = Path.Combine(basePath, filePath);
            }

            return persistentDataPath;
        }

        /// <summary>
        /// The Report methods below forward to the host or else only log the call.
        /// </summary>
        public static void ReportRestart()
        {
            if (applicationInterface != null)
            {
                applicationInterface.ReportRestart();
            }
            else
            {
                Debug.Log("ContentApplication.ReportRestart()");
            }
        }

        public static void ReportFinished()
        {
            if (applicationInterface != null)
            {
                applicationInterface.ReportFinished();
            }
            else
            {
                Debug.Log("ContentApplication.ReportFinished()");
            }
        }

        public static void ReportProgress(int progress, int maxProgress)
        {
            if (applicationInterface != null)
            {
                applicationInterface.ReportProgress(progress, maxProgress);
            }
            else
            {
                Debug.LogFormat("ContentApplication.ReportProgress({0}, {1})", progress, maxProgress);
            }
        }

        public static void ReportPerformance(float performance)
        {
            // Clamping happens before either branch, so the host and the log both see values in
            // 0–1; e.g. 1.4 becomes 1 and -0.2 becomes 0.
            performance = Mathf.Clamp01(performance);

            if (applicationInterface != null)
            {
                applicationInterface.ReportPerformance(performance);
            }
            else
            {
                Debug.LogFormat("ContentApplication.ReportPerformance({0})", performance);
            }
        }

        public static void ReportSuccessful()
        {
            if (applicationInterface != null)
            {
                applicationInterface.ReportSuccessful();
            }
            else
            {
                Debug.Log("ContentApplication.ReportSuccessful()");
            }
        }

        public static void ReportFailure()
        {
            if (applicationInterface != null)
            {
                applicationInterface.ReportFailure();
            }
            else
            {
                Debug.Log("ContentApplication.ReportFailure()");
            }
        }

        public static string GetLocalizatedText(string key)
        {
            if (applicationInterface != null)
            {
                return applicationInterface.GetLocalizatedText(key);
            }
            else
            {
                // Doubled braces are escapes, so key "title" gives "{title}", which makes missing
                // translations visible.
                return string.Format("{{{0}}}", key); ;
            }
        }

        public static string GetContentType(string contentKey)
        {
            if (contentControlInterface != null)
            {
                return contentControlInterface.GetContentType(contentKey);
            }
            else
            {
                // Falls back to an empty string when no content control is registered.
                return "";
            }
        }

        public static void GetContentDownloadStatus(string contentKey, out bool downloaded, out bool downloading, out float progress)
        {
            if (contentControlInterface != null)
            {
                // Every path must assign the out parameters; the fallback reports not downloaded,
                // not downloading and zero progress.
                contentControlInterface.GetContentDownloadStatus(contentKey, out downloaded, out downloading, out progress);
            }
            else
            {
                downloaded = false;
                downloading = false;
                progress = 0f;
            }
        }

        /// <summary>
        /// Without content control this returns false without logging, unlike the other wrappers.
        /// </summary>
        public static bool StartContentWithKey(string contentKey)
        {
            bool started = false;
            if (contentControlInterface != null)
            {
                started = contentControlInterface.StartContentWithKey(contentKey);
            }

            return started;
        }

        #endregion

        #region Set Implementation

        /// <summary>
        /// Each Set method replaces the previous implementation; passing null switches back to the
        /// fallbacks.
        /// </summary>
        public static void SetImplementation(IContentApplication impl)
        {
            applicationInterface = impl;
        }

        public static void SetEventHandler(IContentEventHandler impl)
        {
            contentEventHandler = impl;
        }

        public static void SetContentControl(IContentControl impl)
        {
            contentControlInterface = impl;
        }

        #endregion
    }
}
