/*
 * Wraps Unity's UnityWebRequest behind IWebRequest, adding lazy starting, abort handling and
 * helpers for downloading to a file or uploading files, bytes and text. The static factories build
 * a request, and the constructor adds it to a shared list of active requests. Reading IsDone, or
 * calling the static UpdateRequests, starts a request that has not begun. Once Unity reports it
 * finished, the request is marked done, taken off the list and any file output is finalized.
 * Method and request headers can only be set before starting, and response headers can only be
 * read once done. Because MoveNext returns !IsDone, an instance can be yielded from a coroutine to
 * wait for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace ResourceManager.Network.Requests
{
    internal sealed class UnityWebRequestWrapper : IWebRequest, IEnumerator, IDisposable
    {
        private const string GetMethod = "GET";
        private const string PutMethod = "PUT";
        private const string DeleteMethod = "DELETE";

        /// <summary>
        /// Holds every constructed request until it finishes or is aborted. UpdateRequests and
        /// StopRequests walk this list.
        /// </summary>
        private static List<UnityWebRequestWrapper> activeRequests = new List<UnityWebRequestWrapper>();

        /// <summary>
        /// Keeps the URL exactly as passed to the constructor, since URL is read back from the
        /// underlying request instead.
        /// </summary>
        private string originalUrl;

        private bool isStarted;
        private bool isAborted;
        private bool isDone;

        private UnityWebRequest webRequest;

        /// <summary>
        /// Set only by DownloadFile on the editor-not-playing path. OnDone copies the buffered
        /// response into it and then closes it.
        /// </summary>
        private FileStream writeToFile;

        public string Method
        {
            get { return webRequest.method; }
            set { CheckAborted(); CheckStarted();  webRequest.method = value; }
        }

        public string URL { get { return webRequest.url; } }

        public string OriginalURL { get { return originalUrl; } }

        public float DownloadProgress { get { return webRequest.downloadProgress; } }

        public float UploadProgress { get { return webRequest.uploadProgress; } }

        public bool IsStarted { get { return isStarted; } }

        public bool IsAborted { get { return isAborted; } }

        /// <summary>
        /// Reading this property has a side effect: it starts the request if needed and checks for
        /// completion. Once it becomes true, it stays true without further polling.
        /// </summary>
        public bool IsDone
        {
            get
            {
                if (isDone) return true;

                Update();

                return isDone;
            }
        }

        public long ResponseCode { get { return webRequest.responseCode; } }

        public bool HasError { get { return webRequest.isError; } }

        public string Error { get { return webRequest.error; } }

        public byte[] Data
        {
            get
            {
                // Returns null until the request has finished, or when there is no download
                // handler.
                if (!isDone || webRequest.downloadHandler == null)
                    return null;

                return webRequest.downloadHandler.data;
            }
        }

        public string Text
        {
            get
            {
                if (!isDone || webRequest.downloadHandler == null)
                    return null;

                // Always decodes the body as UTF-8, whatever the response's declared encoding.
                return Encoding.UTF8.GetString(webRequest.downloadHandler.data);
            }
        }

        /// <summary>
        /// Returning null means a coroutine running this as a nested enumerator waits one frame
        /// between MoveNext calls.
        /// </summary>
        object IEnumerator.Current { get { return null; } }

        private UnityWebRequestWrapper(string method, string url, DownloadHandler downloadHandler,
                                       UploadHandler uploadHandler)
        {
            if (method == null)
                throw new ArgumentNullException("method");

            if (url == null)
                throw new ArgumentNullException("url");

            originalUrl = url;

            // Registering here, before Start, means the next UpdateRequests pass starts the
            // request even if Start is never called.
            webRequest = new UnityWebRequest(url, method, downloadHandler, uploadHandler);
            activeRequests.Add(this);
        }

        bool IEnumerator.MoveNext()
        {
            // Polls through IsDone, so each coroutine step can also start the request and finalize
            // it.
            return !IsDone;
        }

        void IEnumerator.Reset()
        {
            /* Do nothing */
        }

        private void CheckStarted()
        {
            if (isStarted)
                throw new InvalidOperationException("This web request has already been started.");
        }

        private void CheckAborted()
        {
            if (isAborted)
                throw new InvalidOperationException("This web request has been aborted.");
        }

        private void CheckDone()
        {
            if (!isDone)
                throw new InvalidOperationException("This web request has not yet finished.");
        }

        /// <summary>
        /// Starts first so that a request that was only polled is sent. Completion is handled only
        /// while isDone is still false, so OnDone runs once on each polling path.
        /// </summary>
        private void Update()
        {
            if (!isStarted)
                Start();

            if (webRequest.isDone)
            {
                isDone = true;
                activeRequests.Remove(this);
                OnDone();
            }
        }

        /// <summary>
        /// Both paths release the target file when the request finishes. A DownloadHandlerFile is
        /// closed to flush it, while the legacy stream receives the whole buffered body before
        /// being closed.
        /// </summary>
        private void OnDone()
        {
            var downloadHandler = webRequest.downloadHandler;

            // Flush the contents to the file if writing to file.
            var fileDownloadHandler = downloadHandler as DownloadHandlerFile;
            if (fileDownloadHandler != null)
                fileDownloadHandler.Close();

            // Old implementation (backward compatibility) that didn't support writing directly to file. So manually write the buffer
            // contents to the file and then close it.
            if (writeToFile != null)
            {
                var dataBuffer = downloadHandler.data;
                if (dataBuffer != null)
                    writeToFile.Write(dataBuffer, 0, dataBuffer.Length);
                writeToFile.Flush();
                writeToFile.Close();
                writeToFile.Dispose();
                writeToFile = null;
            }
        }

        internal static void UpdateRequests()
        {
            // Iterates backward because Update removes a finished request from this list. For
            // example, with three entries, removing index 2 leaves indices 1 and 0 still valid for
            // the next steps.
            for (int i = activeRequests.Count - 1; i >= 0; --i)
                activeRequests[i].Update();
        }

        internal static void StopRequests()
        {
            // Copies to an array first, because Abort removes each request from activeRequests
            // during the loop.
            var requests = activeRequests.ToArray();
            for (int i = 0; i < requests.Length; ++i)
                requests[i].Abort();

            activeRequests.Clear();
        }

        public void Dispose()
        {
            // Guarded because Abort throws if called twice. After disposal webRequest is null, so
            // the instance should not be used again.
            if (!isAborted)
                Abort();

            if (webRequest != null)
            {
                webRequest.Dispose();
                webRequest = null;
            }
        }

        public void Start()
        {
            CheckAborted();

            CheckStarted();

            isStarted = true;

            // Send is the legacy UnityWebRequest call that begins the transfer asynchronously.
            webRequest.Send();
        }

        /// <summary>
        /// Can also be called after completion. It then only closes file handles, marks the request
        /// aborted and unregisters it, since the underlying request is aborted only while still
        /// running.
        /// </summary>
        public void Abort()
        {
            CheckAborted();

            isAborted = true;

            // Close the file stream if we are writing to file. This is to ensure no other process is using that file while we try to remove it later.
            var fileStreamHandler = webRequest.downloadHandler as DownloadHandlerFile;
            if (fileStreamHandler != null)
                fileStreamHandler.Close();

            if (writeToFile != null)
            {
                writeToFile.Close();
                writeToFile.Dispose();
                writeToFile = null;
            }

            activeRequests.Remove(this);

            if (!webRequest.isDone)
                webRequest.Abort();
        }

        public string GetRequestHeader(string headerName)
        {
            return webRequest.GetRequestHeader(headerName);
        }

        public void SetRequestHeader(string headerName, string headerValue)
        {
            CheckAborted();
            CheckStarted();
            webRequest.SetRequestHeader(headerName, headerValue);
        }

        public string GetResponseHeader(string headerName)
        {
            CheckDone();
            return webRequest.GetResponseHeader(headerName);
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            CheckDone();
            return webRequest.GetResponseHeaders();
        }

        public static UnityWebRequestWrapper DownloadFile(string url, string filePath)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            if (filePath == null)
                throw new ArgumentNullException("filePath");

            // Resolves the path to an absolute one before creating the parent directory, so both
            // use the same location.
            filePath = Path.GetFullPath(filePath);
            IOHelper.CreateParentDirectory(filePath);

            UnityWebRequestWrapper webRequest;

            // We want to support backward compatibility and downloading the files which covers the UnityWebRequest deficiency to write to file when in
            // the Editor and not playing, as DownloadHandlerFile does not work in this case.
            if (Application.isEditor && !Application.isPlaying)
            {
                // Creates or truncates the target file immediately, before the request runs. The
                // response is kept in memory and written on completion.
                var fileStream = File.Create(filePath);
                var downloadHandler = new DownloadHandlerBuffer();
                webRequest = new UnityWebRequestWrapper(GetMethod, url, downloadHandler, null);
                
                // We'll track the fileStream so that we can write the request response to disk after the request is done.
                webRequest.writeToFile = fileStream;
            }
            else
            {
                // Outside that editor case, Unity streams the response straight to filePath.
                var downloadHandler = new DownloadHandlerFile(filePath);
                webRequest = new UnityWebRequestWrapper(GetMethod, url, downloadHandler, null);
            }

            return webRequest;
        }

        public static UnityWebRequestWrapper UploadFile(string url, string filePath)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            if (filePath == null)
                throw new ArgumentNullException("filePath");

            if (!File.Exists(filePath))
                throw new ArgumentException("The specified file doesn't exist.", "filePath");

            // Reads the whole file into memory up front and sends it as the body of a PUT request.
            byte[] data = File.ReadAllBytes(filePath);
            var downloadHandler = new DownloadHandlerBuffer();
            var uploadHandler = new UploadHandlerRaw(data);

            return new UnityWebRequestWrapper(PutMethod, url, downloadHandler, uploadHandler);
        }

        public static UnityWebRequestWrapper UploadBytes(string url, byte[] uploadData)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            if (uploadData == null)
                throw new ArgumentNullException("uploadData");

            var downloadHandler = new DownloadHandlerBuffer();
            var uploadHandler = new UploadHandlerRaw(uploadData);

            return new UnityWebRequestWrapper(PutMethod, url, downloadHandler, uploadHandler);
        }

        public static UnityWebRequestWrapper UploadText(string url, string uploadText)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            if (uploadText == null)
                throw new ArgumentNullException("uploadText");

            // Encodes the text as UTF-8 and reuses UploadBytes, so it is also sent as a PUT.
            var rawData = Encoding.UTF8.GetBytes(uploadText);
            return UploadBytes(url, rawData);
        }

        public static UnityWebRequestWrapper Get(string url)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            // A buffer handler keeps the response body available through Data and Text.
            var downloadHandler = new DownloadHandlerBuffer();

            return new UnityWebRequestWrapper(GetMethod, url, downloadHandler, null);
        }

        public static UnityWebRequestWrapper Delete(string url)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            // A buffer handler is attached so that any response body from the DELETE request can
            // be read.
            var downloadHandler = new DownloadHandlerBuffer();

            return new UnityWebRequestWrapper(DeleteMethod, url, downloadHandler, null);
        }
    }
}
