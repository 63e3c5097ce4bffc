/*
 * Downloads content asset files from the backend into a temporary directory, adds each completed
 * file to the ContentCache and then deletes the temporary copy. Requests for individual files
 * (DownloadRequest) first wait in a FIFO queue and move to an ongoing list as slots free up, with
 * at most ten running at once. Both lists are shared state guarded by one lock. A
 * DownloadContentRequest groups the per-file requests for one piece of content, reporting success
 * once every file has finished and failure as soon as any single file fails. Files that are
 * already queued or running, matched by ID and version, are reused instead of being downloaded
 * twice.
 */
namespace LibraryContent
{
   using System;
   using System.Collections.Generic;
   using System.IO;
   using UnityEngine;
   using BackendAPI;
   using AssetPlatform = BackendAPI.AssetPlatform;
   using Database;

   public sealed class ContentAssetFileDownloader
   {
      /// <summary>
      /// Caps the size of the ongoing list. Further requests wait in the queue until
      /// OnDownloadRequestFinished frees a slot.
      /// </summary>
      private const int MaxSimultaneousDownloads = 10;
      private const bool VerifyIntegrity = true;
      private const string TemporaryDownloadDirectoryName = "Downloads";
      private const int SafeExpirationTime = 20;

      private readonly ContentCache cache;

      private readonly string downloadDirectoryPath;
      private readonly AssetPlatform assetPlatform;

      /// <summary>
      /// Requests that are waiting for a slot, kept in arrival order and started from the front.
      /// </summary>
      private List<DownloadRequest> downloadQueue = new List<DownloadRequest>();
      /// <summary>
      /// Requests whose transfer has been started. A request leaves this list in
      /// OnDownloadRequestFinished.
      /// </summary>
      private List<DownloadRequest> downloadRequests = new List<DownloadRequest>();
      /// <summary>
      /// Guards both lists. Monitor locks are reentrant, so code that already holds this lock can
      /// still call the count properties and GetDownloadRequest, which lock it again.
      /// </summary>
      private object syncObj = new object();

      public int QueuedDownloadCount
      {
         get
         {
            lock (syncObj)
            {
               return downloadQueue.Count;
            }
         }
      }

      public int OngoingDownloadCount
      {
         get
         {
            lock (syncObj)
            {
               return downloadRequests.Count;
            }
         }
      }

      public int TotalDownloadCount
      {
         get
         {
            lock (syncObj)
            {
               return downloadQueue.Count + downloadRequests.Count;
            }
         }
      }

      /// <summary>
      /// The constructor deletes any files already present in the download directory, so stale
      /// partial downloads never get mixed with new ones.
      /// </summary>
      internal ContentAssetFileDownloader(ContentCache cache)
      {
         this.cache = cache;

         downloadDirectoryPath = GetDownloadDirectoryPath();
         assetPlatform = Helpers.PlatformHelper.GetBackendAssetPlatform();

         CleanDownloadDirectory();
      }

      public bool IsAssetDownloaded(AssetFile assetFile)
      {
         if (assetFile == null)
         {
            throw new ArgumentNullException("assetFile");
         }
         // Only the cache is consulted, so a file that is queued or still downloading reports
         // false here.
         return cache.AssetIsAvailable(assetFile);
      }

      public bool IsAssetDownloading(AssetFile assetFile)
      {
         if (assetFile == null)
         {
            throw new ArgumentNullException("assetFile");
         }
         lock (syncObj)
         {
            if (GetDownloadRequest(assetFile) != null)
            {
               return true;
            }
         }
         return false;
      }

      public float GetAssetDownloadProgress(AssetFile assetFile)
      {
         if (assetFile == null)
         {
            throw new ArgumentNullException("assetFile");
         }

         float progress = 0;
         // Only ongoing requests are searched, so a file still waiting in the queue reports 0.
         DownloadRequest downloadRequest = GetDownloadRequest(assetFile, false);
         if (downloadRequest != null)
         {
            progress = downloadRequest.DownloadProgress;
         }
         return progress;
      }

      /// <summary>
      /// Combines bytes across ongoing requests only, and returns 1 when none are running. For
      /// example, two ongoing files of 100 and 300 bytes with 50 and 150 received give 200 / 400 =
      /// 0.5.
      /// </summary>
      public float GetTotalDownloadProgress()
      {
         float progress = 1;
         int count = OngoingDownloadCount;

         if (count > 0)
         {
            long totalLength = 0L;
            long current = 0L;

            lock (syncObj)
            {
               for (int i = 0; i < downloadRequests.Count; ++i)
               {
                  DownloadRequest downloadRequest = downloadRequests[i];
                  if (downloadRequest != null)
                  {
                     totalLength += downloadRequest.DownloadSize;
                     current += downloadRequest.DownloadedBytes;
                  }
               }
            }

            progress = (float)current / totalLength;
         }
         return progress;
      }

      /// <summary>Begin downloading all the files in the first available local-info version of the content.</summary>
      /// <param name="content">The content.</param>
      /// <param name="resultCallback">The result callback.</param>
      /// <returns>The current download request handle.</returns>
      public DownloadContentRequest DownloadContentAssets(Content content, DownloadContentResultCallback resultCallback = null)
      {
         if (content == null)
         {
            throw new ArgumentNullException("content");
         }
         DownloadContentRequest downloadContentRequest = new DownloadContentRequest(this, content);
         // The callback is registered before StartDownload because content with no files completes
         // synchronously inside StartDownload, and callbacks added afterwards are never invoked.
         if (resultCallback != null)
         {
            downloadContentRequest.AddCallback(resultCallback);
         }
         downloadContentRequest.StartDownload();
         return downloadContentRequest;
      }

      /// <summary>Begin downloading the icon file in the first available local-info version of the content.</summary>
      /// <param name="content">The content.</param>
      /// <param name="resultCallback">The result callback.</param>
      /// <returns>The current download request handle; <c>null</c> if the content has no icon file.</returns>
      public DownloadRequest DownloadContentIcon(Content content, DownloadFileResultCallback resultCallback = null)
      {
         if (content == null)
         {
            throw new ArgumentNullException("content");
         }

         // Any content can have an icon, even media types.
         AssetFile assetFile = content.GetIconFile();

         if (assetFile != null)
         {
            return DownloadAsset(assetFile, resultCallback);
         }

         if (resultCallback != null)
         {
            resultCallback(null, true, null);
         }
         return null;
      }

      /// <summary>Begin downloading the specified asset file.</summary>
      /// <param name="assetFile">The asset file.</param>
      /// <param name="resultCallback">The result callback.</param>
      /// <returns>The current download request handle.</returns>
      public DownloadRequest DownloadAsset(AssetFile assetFile, DownloadFileResultCallback resultCallback = null)
      {
         if (assetFile == null)
         {
            throw new ArgumentNullException("assetFile");
         }

         // A duplicate request for the same ID and version returns the existing handle with the
         // new callback attached, so only one transfer runs for that file.
         DownloadRequest downloadRequest = GetDownloadRequest(assetFile);
         if (downloadRequest != null)
         {
            Debug.LogErrorFormat("Already downloading asset: {0}", assetFile.ID);
            if (resultCallback != null)
            {
               downloadRequest.AddCallback(resultCallback);
            }
            return downloadRequest;
         }

         downloadRequest = new DownloadRequest(this, assetFile);
         if (resultCallback != null)
         {
            downloadRequest.AddCallback(resultCallback);
         }

         lock (syncObj)
         {
            downloadQueue.Add(downloadRequest);
         }

         // The new request may start at once if fewer than ten downloads are ongoing. Otherwise it
         // stays queued.
         UpdateDownloadQueue();
         return downloadRequest;
      }

      /// <summary>Deletes all files in the temporary download directory.</summary>
      private void CleanDownloadDirectory()
      {
         // Only top-level files are removed. A file that cannot be deleted is logged and skipped,
         // and the rest are still processed.
         if (Directory.Exists(downloadDirectoryPath))
         {
            string[] downloadFiles = Directory.GetFiles(downloadDirectoryPath, "*", SearchOption.TopDirectoryOnly);
            for (int i = 0; i < downloadFiles.Length; i++)
            {
               string filePath = downloadFiles[i];
               try
               {
                  File.Delete(filePath);
               }
               catch (Exception exception)
               {
                  Debug.LogErrorFormat("Failed to delete an old temporary download file: {0}", filePath);
                  Debug.LogException(exception);
               }
            }
         }
      }

      // Returns the download request if one exists for the specified asset. Set the 'includeQueue' flag
      // to also include requests waiting in the download queue.
      private DownloadRequest GetDownloadRequest(AssetFile assetFile, bool includeQueue = true)
      {
         DownloadRequest downloadRequest = null;
         int assetFileID = assetFile.ID;
         int assetFileVersion = assetFile.Version;

         lock (syncObj)
         {
            // Check the download queue but only if flag is enabled.
            if (includeQueue)
            {
               for (int i = 0; i < downloadQueue.Count; ++i)
               {
                  if (downloadQueue[i].Equals(assetFileID, assetFileVersion))
                  {
                     downloadRequest = downloadQueue[i];
                     break;
                  }
               }
            }

            // Check the ongoing download requests.
            for (int i = 0; i < downloadRequests.Count; ++i)
            {
               if (downloadRequests[i].Equals(assetFileID, assetFileVersion))
               {
                  downloadRequest = downloadRequests[i];
                  break;
               }
            }
         }

         return downloadRequest;
      }

      // Creates and enqueues all the required download request for the specified assets. 
      private void DownloadAssetFiles(AssetFile[] assetFiles, List<DownloadRequest> downloadRequestList, DownloadFileResultCallback resultCallback)
      {
         // Create and enqueue download requests for the asset files.
         List<DownloadRequest> newRequests = new List<DownloadRequest>(assetFiles.Length);
         lock (syncObj)
         {
            for (int i = 0; i < assetFiles.Length; ++i)
            {
               DownloadRequest downloadRequest = GetDownloadRequest(assetFiles[i]);
               if (downloadRequest == null)
               {
                  downloadRequest = new DownloadRequest(this, assetFiles[i]);
                  newRequests.Add(downloadRequest);
               }
               if (resultCallback != null)
               {
                  downloadRequest.AddCallback(resultCallback);
               }
               downloadRequestList.Add(downloadRequest);
            }
         }

         lock (syncObj)
         {
            for (int i = 0; i < newRequests.Count; ++i)
            {
               DownloadRequest downloadRequest = newRequests[i];
               downloadQueue.Add(downloadRequest);
            }
         }

         UpdateDownloadQueue();
      }

      /// <summary>
      /// Runs before the request's own callbacks fire, so on success the file is already in the
      /// cache and the index saved by the time listeners run. The temporary file is removed whether
      /// or not the download succeeded.
      /// </summary>
      private void OnDownloadRequestFinished(DownloadRequest request)
      {
         string downloadPath = request.DownloadPath;

         if (request.IsSuccessful)
         {
            // Add the asset to the cache.
            AssetFile assetFile = request.AssetFile;
            cache.AddAssetFile(assetFile, downloadPath, true);
            cache.SaveIndex();
         }

         // Make sure the downloaded file is deleted.
         try
         {
            if (File.Exists(downloadPath))
            {
               File.Delete(downloadPath);
            }
         }
         catch (Exception exception)
         {
            Debug.LogErrorFormat("Couldn't delete downloaded file {0}.", downloadPath);
            Debug.LogException(exception);
         }

         // Remove the request from the ongoing list.
         lock (syncObj)
         {
            // Removing the request frees its slot, so the UpdateDownloadQueue call below can start
            // the next queued file.
            downloadRequests.Remove(request);
         }

         // Start more downloads if possible.
         UpdateDownloadQueue();
      }

      // Tries to assign and start downloads if there is space in the ongoing download slots.
      private void UpdateDownloadQueue()
      {
         // The session is read once and used for every request started in this pass.
         Session sharedSession = Session.DefaultSession;

         lock (syncObj)
         {
            // Starts requests from the front of the queue until the queue is empty or ten are
            // ongoing. A request that fails here is never added to the ongoing list, so it takes
            // no slot and the loop moves on to the next one.
            while ((downloadQueue.Count > 0) && (OngoingDownloadCount < MaxSimultaneousDownloads))
            {
               DownloadRequest downloadRequest = downloadQueue[0];
               downloadQueue.RemoveAt(0);

               if (sharedSession != null)
               {
                  try
                  {
                     string downloadPath = GetFileDownloadPath(downloadRequest.AssetFile);
                     downloadRequest.StartDownload(sharedSession, downloadPath, false);
                     downloadRequests.Add(downloadRequest);
                  }
                  catch (Exception exception)
                  {
                     // A failure while starting the download is reported to the request's
                     // callbacks with the error ID CLIENT_EXCEPTION, and the exception is logged.
                     downloadRequest.FailDownload("CLIENT_EXCEPTION");
                     Debug.LogException(exception);
                  }
               }
               else
               {
                  downloadRequest.FailDownload("NO_SESSION");
               }
            }
         }
      }

      private static string GetDownloadDirectoryPath()
      {
         string basePath = Path.GetFullPath(UnityEngine.Application.temporaryCachePath);
         return Path.Combine(basePath, TemporaryDownloadDirectoryName);
      }

      private string GetFileDownloadPath(AssetFile assetFile)
      {
         // The name is built from ID and version. For example, ID 42 version 3 gives "42-3.data"
         // inside the Downloads folder under temporaryCachePath, so two versions of the same asset
         // never share a path.
         string fileName = string.Format("{0}-{1}.data", assetFile.ID, assetFile.Version);
         return Path.Combine(downloadDirectoryPath, fileName);
      }

      public delegate void DownloadContentResultCallback(Content content, bool success, string errorID);

      /// <summary>Represents a download request for the icon file, or all files associated with a learning object.
      /// Listen and handle download callbacks on the 'DownloadRequest' instance.</summary>
      public sealed class DownloadContentRequest
      {
         private readonly ContentAssetFileDownloader downloader;
         private readonly Content content;
         /// <summary>
         /// Total size of files that are finished and have been removed from the waiting list. It
         /// stays in the progress totals so that the ratio does not jump back when a file is
         /// dropped from the list.
         /// </summary>
         private long downloadedBytes = 0L;
         /// <summary>
         /// Filled by DownloadAssetFiles with one request per asset file. Finished requests are
         /// removed as their success callbacks arrive.
         /// </summary>
         private List<DownloadRequest> waitingForRequests = new List<DownloadRequest>();
         private volatile bool isDone;
         private bool isSuccessful;
         private string errorID;
         private List<DownloadContentResultCallback> resultCallbacks;
         private object syncObj = new object();

         public Content Content
         {
            get { return content; }
         }

         public bool IsDone
         {
            get { return isDone; }
         }

         public bool IsSuccessful
         {
            get { return isSuccessful; }
         }

         public string ErrorID
         {
            get { return errorID; }
         }

         public float DownloadProgress
         {
            get { return GetDownloadProgress(); }
         }

         public DownloadContentRequest(ContentAssetFileDownloader downloader, Content content)
         {
            this.downloader = downloader;
            this.content = content;
         }

         /// <summary>
         /// Receives every per-file result. On success it sweeps out all requests that are done.
         /// For example, with files of 100, 200 and 300 bytes, finishing the first sets
         /// downloadedBytes to 100 and leaves two requests waiting, and the content completes when
         /// none remain. The first failure completes the whole content immediately with that file's
         /// error ID.
         /// </summary>
         private void OnDownloadRequestDone(AssetFile file, bool success, string errorID)
         {
            if (isDone)
            {
               return;
            }
            if (success)
            {
               // Remove all successfully finished requests.
               for (int i = waitingForRequests.Count - 1; i >= 0; --i)
               {
                  DownloadRequest downloadRequest = waitingForRequests[i];
                  if (downloadRequest.IsDone)
                  {
                     downloadedBytes += downloadRequest.DownloadSize;
                     waitingForRequests.RemoveAt(i);
                  }
               }
               // Look for more results or check if done.
               if (waitingForRequests.Count == 0)
               {
                  // All files have been downloaded successfully.
                  OnDownloadCompleted(true, null);
               }
            }
            else
            {
               // Fail the content download early when a single file fails.
               OnDownloadCompleted(false, errorID);
            }
         }

         /// <summary>
         /// Completes the request at most once, under the lock. Callbacks run while the lock is
         /// held, and an exception thrown by one of them is logged without stopping the others.
         /// </summary>
         private void OnDownloadCompleted(bool success, string errorID)
         {
            lock (syncObj)
            {
               if (isDone)
               {
                  return;
               }
               isDone = true;
               isSuccessful = success;
               this.errorID = errorID;

               if (resultCallbacks != null)
               {
                  for (int i = 0; i < resultCallbacks.Count; i++)
                  {
                     try
                     {
                        resultCallbacks[i](content, success, errorID);
                     }
                     catch (Exception exception)
                     {
                        Debug.LogErrorFormat("Error occured when reporting download result for content {0}.", content.ID);
                        Debug.LogException(exception);
                     }
                  }
               }
            }
         }

         /// <summary>
         /// Ratio of received bytes to total bytes across finished and waiting files. For example,
         /// with downloadedBytes 100 and waiting files of 200 and 300 bytes that have 50 and 0
         /// received, the result is 150 / 600 = 0.25. Mathf.Clamp01 keeps the value in the range 0
         /// to 1.
         /// </summary>
         private float GetDownloadProgress()
         {
            int count = waitingForRequests.Count;
            long totalLength = downloadedBytes;
            long current = downloadedBytes;
            for (int i = 0; i < count; ++i)
            {
               DownloadRequest downloadRequest = waitingForRequests[i];
               totalLength += downloadRequest.DownloadSize;
               current += downloadRequest.DownloadedBytes;
            }
            float progress = Mathf.Clamp01((float)current / totalLength);
            return progress;
         }

         internal void StartDownload()
         {
            AssetFile[] assetFiles = content.GetAssetFiles();
            // Content with no asset files is reported as successful right away, without touching
            // the downloader.
            if (assetFiles == null || assetFiles.Length == 0)
            {
               // Nothing to download, content is 'already' available.
               OnDownloadCompleted(true, null);
               return;
            }
            downloader.DownloadAssetFiles(assetFiles, waitingForRequests, OnDownloadRequestDone);
         }

         /// <summary>
         /// Callbacks added after completion are stored but never invoked.
         /// </summary>
         internal void AddCallback(DownloadContentResultCallback resultCallback)
         {
            lock (syncObj)
            {
               if (resultCallbacks == null)
               {
                  resultCallbacks = new List<DownloadContentResultCallback>();
               }
               resultCallbacks.Add(resultCallback);
            }
         }
      }

      public delegate void DownloadFileResultCallback(AssetFile file, bool success, string errorID);

      /// <summary>Represents a concurrent download request for an asset file. Listen and handle download callbacks on this instance.</summary>
      public sealed class DownloadRequest
      {
         private readonly ContentAssetFileDownloader downloader;
         private readonly AssetFile assetFile;
         private string downloadPath;
         /// <summary>
         /// Stays null until StartDownload runs, so the properties below return defaults (false,
         /// null, 0) while the request is queued.
         /// </summary>
         private APIRequest downloadRequest;
         private volatile bool isDone;
         private List<DownloadFileResultCallback> resultCallbacks;
         private object syncObj = new object();

         public AssetFile AssetFile
         {
            get { return assetFile; }
         }

         public string DownloadPath
         {
            get { return downloadPath; }
         }

         public bool IsDone
         {
            get { return isDone; }
         }

         public bool IsSuccessful
         {
            get
            {
               if (downloadRequest == null)
               {
                  return false;
               }
               return downloadRequest.IsSuccessful;
            }
         }

         public string ErrorID
         {
            get
            {
               if (downloadRequest == null)
               {
                  return null;
               }
               return downloadRequest.Error;
            }
         }

         public Exception Exception
         {
            get
            {
               if (downloadRequest == null)
               {
                  return null;
               }
               return downloadRequest.Exception;
            }
         }

         public float DownloadProgress
         {
            get
            {
               if (downloadRequest == null)
               {
                  return 0;
               }
               return downloadRequest.DownloadProgress;
            }
         }

         public long DownloadedBytes
         {
            get
            {
               if (downloadRequest == null)
               {
                  return 0L;
               }
               return downloadRequest.CurrentDownloadBytes;
            }
         }

         /// <summary>
         /// Taken from the asset metadata rather than the transfer, so it is known even before the
         /// download starts.
         /// </summary>
         public long DownloadSize
         {
            get { return assetFile.Size; }
         }

         public DownloadRequest(ContentAssetFileDownloader downloader, AssetFile assetFile)
         {
            this.downloader = downloader;
            this.assetFile = assetFile;
         }

         /// <summary>
         /// Lets the downloader cache the file, delete the temporary copy and free the slot before
         /// this request reports its result to listeners.
         /// </summary>
         private void OnDownloadCompleted(APIRequest request, object userData)
         {
            downloader.OnDownloadRequestFinished(this);
            OnDownloadCompleted(request.IsSuccessful, request.Error);
         }

         /// <summary>
         /// Reports the result at most once. A second completion, such as one after FailDownload,
         /// returns early because isDone is already set.
         /// </summary>
         private void OnDownloadCompleted(bool success, string errorID)
         {
            lock (syncObj)
            {
               if (isDone)
               {
                  return;
               }
               isDone = true;
               if (resultCallbacks != null)
               {
                  for (int i = 0; i < resultCallbacks.Count; i++)
                  {
                     try
                     {
                        resultCallbacks[i](assetFile, success, errorID);
                     }
                     catch (Exception exception)
                     {
                        Debug.LogErrorFormat("Error occured when reporting download result for file {0} version {1}.", assetFile.ID, assetFile.Version);
                        Debug.LogException(exception);
                     }
                  }
               }
            }
         }

         internal void StartDownload(Session session, string downloadPath, bool verifyIntegrity)
         {
            // Only platform-specific assets pass the downloader's platform. All other assets use
            // the default AssetPlatform value.
            AssetPlatform assetPlatform = assetFile.IsPlatformSpecific ? downloader.assetPlatform : default(AssetPlatform);

            this.downloadPath = downloadPath;
            // The API request calls back into OnDownloadCompleted(APIRequest, object) when it
            // finishes. The trailing null is passed as its user data.
            downloadRequest = Assets.DownloadFile(session, assetPlatform, assetFile.ID, assetFile.Version, downloadPath, OnDownloadCompleted, null);
         }

         /// <summary>
         /// Reports the failure first and then aborts any transfer that is running. Because isDone
         /// is already set, a completion that arrives later does not report again.
         /// </summary>
         internal void FailDownload(string errorID)
         {
            OnDownloadCompleted(false, errorID);

            if (downloadRequest != null)
            {
               downloadRequest.Abort();
            }
         }

         /// <summary>
         /// When the request is already done, the callback is invoked immediately with the
         /// underlying request's result instead of being stored.
         /// </summary>
         internal void AddCallback(DownloadFileResultCallback resultCallback)
         {
            lock (syncObj)
            {
               if (isDone)
               {
                  resultCallback(assetFile, downloadRequest.IsSuccessful, downloadRequest.Error);
                  return;
               }

               if (resultCallbacks == null)
               {
                  resultCallbacks = new List<DownloadFileResultCallback>();
               }
               resultCallbacks.Add(resultCallback);
            }
         }

         /// <summary>
         /// A request is identified by the asset file's ID and version, which is how
         /// GetDownloadRequest finds duplicates.
         /// </summary>
         public bool Equals(int fileID, int fileVersion)
         {
            return (fileID == assetFile.ID) && (fileVersion == assetFile.Version);
         }

         /// <summary>
         /// Compares the given file's ID with this request's file, and the separate version
         /// argument with this request's file version.
         /// </summary>
         public bool Equals(AssetFile assetFile, int fileVersion)
         {
            return (assetFile.ID == this.assetFile.ID) && (fileVersion == this.assetFile.Version);
         }
      }
   }
}
