/*
 * Runs a single FTP command (retrieve, store, delete, make directory, list or size) asynchronously
 * through System.Net's FTP request, and exposes progress, reply data and error through IWebRequest
 * and IEnumerator so a coroutine can wait on it. The static factories build an unstarted request.
 * Start, or the first read of IsDone, calls StartRequest, which may first run a helper SIZE or
 * NLST request. Uploads then pass through OnRequestStream, and every path reaches OnResponse,
 * which reads the reply into a file or into memory. Every outcome ends in SetAsDone, directly or
 * via OnException, which marks the request done, drops it from the shared activeRequests list and
 * runs any chained continuation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace ResourceManager.Network.Requests
{
    internal sealed class FtpWebRequest : IWebRequest, IEnumerator, IDisposable
    {
        /// <summary>
        /// Chunk size for every copy loop: reading the upload file, slicing the upload byte array
        /// and reading the response stream.
        /// </summary>
        private const int BufferSize = 6 * 1024;
        private const string DownloadFileMethod = "RETR";
        private const string UploadFileMethod = "STOR";
        private const string DeleteFileMethod = "DELE";
        private const string MakeDirectoryMethod = "MKD";
        private const string ListDirectoryMethod = "NLST";
        private const string GetFileSizeMethod = "SIZE";

        /// <summary>
        /// Shared by all instances and modified from async callbacks, which is why each access
        /// takes a lock. A request joins the list in its constructor and leaves it in SetAsDone or
        /// Abort; StopRequests aborts whatever is still listed.
        /// </summary>
        private static List<FtpWebRequest> activeRequests = new List<FtpWebRequest>();

        /// <summary>
        /// -1 means the size is unknown. For RETR it is filled by a SIZE request before the real
        /// download starts, and OnResponse falls back to it when the reply has no content length.
        /// </summary>
        private long downloadSize = -1;
        /// <summary>
        /// Stays -1 until a reply or an FTP error status arrives. MKD on a directory that already
        /// exists sets it to 200 without ever sending MKD.
        /// </summary>
        private long responseCode = -1;
        private long responseLength = -1;

        /// <summary>
        /// Serialises closing the upload and download streams, which can happen both on a callback
        /// thread and from Dispose.
        /// </summary>
        private object fileDisposalLock = new object();

        private bool isStarted;
        private bool isAborted;
        private bool isDone;

        private float downloadProgress;
        private float uploadProgress;

        private System.Net.FtpWebRequest ftpRequest;
        private string responseUrl;

        private FileStream uploadFile;
        private byte[] uploadData;

        private FileStream downloadFile;

        /// <summary>
        /// Set after the NLST probe fails, so the second StartRequest pass sends the real MKD
        /// instead of probing again.
        /// </summary>
        private bool hasCheckedIfDirectoryExists;

        private string error;

        private byte[] downloadedData;

        /// <summary>
        /// Continuation run at most once by SetAsDone. A parent request uses it to resume after its
        /// helper SIZE or NLST request finishes.
        /// </summary>
        private Action doneCallback;

        public string Method
        {
            get { return ftpRequest.Method; }
            set { ftpRequest.Method = value; }
        }

        /// <summary>
        /// Once a reply has arrived, reports the URI carried by the server response; before that,
        /// it falls back to the requested URI.
        /// </summary>
        public string URL { get { return responseUrl ?? ftpRequest.RequestUri.ToString(); } }

        public string OriginalURL { get { return ftpRequest.RequestUri.ToString(); } }

        public float DownloadProgress { get { return downloadProgress; } }

        public float UploadProgress { get { return uploadProgress; } }

        public bool IsStarted { get { return isStarted; } }

        public bool IsAborted { get { return isAborted; } }

        public bool IsDone
        {
            get
            {
                if (isDone)
                    return true;

                // Reading IsDone starts an unstarted request, so a coroutine polling MoveNext sets
                // it running without an explicit Start. An aborted request that was never started
                // throws here through CheckAborted.
                if (!isStarted)
                    Start();

                return isDone;
            }
        }

        public long ResponseCode { get { return responseCode; } }

        public long ResponseSize { get { return responseLength; } }

        public bool HasError { get { return error != null; } }

        public string Error { get { return error; } }

        public byte[] Data { get { return downloadedData; } }

        /// <summary>
        /// UTF-8 decode of the in-memory reply. It is null before completion, and also for file
        /// downloads, whose body is written to disk instead.
        /// </summary>
        public string Text { get { return downloadedData != null ? Encoding.UTF8.GetString(downloadedData) : null; } }

        /// <summary>
        /// Always null, because the enumerator only exists so that MoveNext can be polled.
        /// </summary>
        object IEnumerator.Current { get { return null; } }

        /// <summary>
        /// The factories assign the file stream or byte array through an object initializer after
        /// this constructor returns, before Start. The request joins activeRequests immediately, so
        /// StopRequests aborts even a request that was never started.
        /// </summary>
        private FtpWebRequest(string method, string url, ICredentials credentials)
        {
            if (method == null)
                throw new ArgumentNullException("method");

            if (url == null)
                throw new ArgumentNullException("url");

            // WebRequest.Create chooses the handler by URI scheme, so a non-ftp URL produces
            // another request type and the as-cast yields null.
            ftpRequest = System.Net.WebRequest.Create(url) as System.Net.FtpWebRequest;
            if (ftpRequest == null)
                throw new ArgumentException("The URL is not over the FTP procotol.", "url");

            lock (activeRequests)
                activeRequests.Add(this);

            ftpRequest.Method = method;
            // Binary transfer, passive mode, and no connection reuse: the control connection is
            // closed after each command.
            ftpRequest.UseBinary = true;
            ftpRequest.KeepAlive = false;
            ftpRequest.UsePassive = true;

            if (credentials != null)
            {
                ftpRequest.Credentials = credentials;
            }
            else
            {
                // If no credentials are specified, use the anonymous login.
                ftpRequest.Credentials = new NetworkCredential("anonymous", "dev@ftp-client.example");
            }
        }

        /// <summary>
        /// Returns true while the request is still running, which keeps a coroutine waiting. The
        /// first call also starts the request through IsDone.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            return !IsDone;
        }

        void IEnumerator.Reset()
        {
            /* Do nothing */
        }

        /// <summary>
        /// Makes a second Start call throw instead of sending the command twice.
        /// </summary>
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

        private void StartRequest()
        {
            if (string.Equals(ftpRequest.Method, DownloadFileMethod))
            {
                // If for some reason we are downloading the file and we don't know it's size, ask for the size to the FTP
                // and then restart this request.
                if (downloadSize == -1)
                {
                    // The helper is built with the same URL and credentials. Its method is SIZE
                    // rather than RETR, so its own StartRequest does not recurse into this branch.
                    // Once the size is known, re-entering StartRequest skips this block and sends
                    // the real RETR.
                    var getSizeRequest = new FtpWebRequest(GetFileSizeMethod, ftpRequest.RequestUri.ToString(),
                                                           ftpRequest.Credentials);
                    getSizeRequest.doneCallback = () =>
                    {
                        if (getSizeRequest.HasError)
                        {
                            error = getSizeRequest.Error;
                            SetAsDone();
                            return;
                        }

                        // The helper's ResponseSize comes from its reply's ContentLength, which
                        // holds the file size for a SIZE command.
                        downloadSize = getSizeRequest.ResponseSize;
                        if (downloadSize != -1)
                        {
                            StartRequest();
                        }
                        else
                        {
                            error = string.Format("Unable to get file size for URL: {0}", getSizeRequest.ftpRequest.RequestUri);
                            SetAsDone();
                        }
                    };

                    getSizeRequest.Start();
                    return;
                }
            }
            else if (string.Equals(ftpRequest.Method, MakeDirectoryMethod) && !hasCheckedIfDirectoryExists)
            {
                // It seems that the FTP implementation has a bug where MKD fails when the directory already exists:
                // https://tools.ietf.org/html/rfc5797
                // For this reason we use NLST to check if the directory already exists. If it does, we mark this request
                // as done and without errors.

                // Because some FTP implementations return an error or cause a timeout when requesting the top level
                // directory listing, we append a forward slash to the end of the URL in order to give a hint that we
                // are listing the directory's content not the directory itself.
                var directoryUrl = ftpRequest.RequestUri.ToString();
                if (!directoryUrl.EndsWith("/"))
                    directoryUrl += "/";

                var listRequest = ListDirectory(directoryUrl, ftpRequest.Credentials);
                // If the listing succeeds, the directory exists, so this request finishes as a
                // success (code 200, empty body) without sending MKD. If the listing fails, the
                // flag is set and StartRequest runs again, this time falling through to MKD.
                listRequest.doneCallback = () =>
                {
                    if (listRequest.HasError)
                    {
                        hasCheckedIfDirectoryExists = true;
                        StartRequest();
                        return;
                    }

                    downloadProgress = 1;
                    responseCode = 200;
                    responseLength = 0;
                    SetAsDone();
                };

                // The helper is started through StartRequest rather than Start, so its isStarted
                // stays false; it still finishes through SetAsDone, which fires the continuation
                // above.
                listRequest.StartRequest();

                return;
            }

            // Only the upload factories set these fields. Uploads therefore open the request
            // stream first and continue to OnResponse from OnRequestStream, while every other
            // command asks for the response straight away.
            if (uploadFile != null || uploadData != null)
            {
                ftpRequest.BeginGetRequestStream(OnRequestStream, ftpRequest);
            }
            else
            {
                ftpRequest.BeginGetResponse(OnResponse, ftpRequest);
            }
        }

        /// <summary>
        /// isDone is set before the continuation runs, so the continuation sees this request as
        /// finished. The callback is taken and cleared before it is invoked, so it runs at most
        /// once even if SetAsDone is reached again.
        /// </summary>
        private void SetAsDone()
        {
            isDone = true;

            lock (activeRequests)
                activeRequests.Remove(this);

            var doneCallback = this.doneCallback;
            this.doneCallback = null;
            if (doneCallback != null)
                doneCallback();
        }

        /// <summary>
        /// A WebException that carries an FTP reply records the server's status code and
        /// description. Any other WebException records only its Status name (for example "Timeout")
        /// and leaves responseCode unchanged. Any other exception records its message. Every branch
        /// then finishes the request.
        /// </summary>
        private void OnException(Exception ex)
        {
            var webEx = ex as WebException;
            if (webEx != null)
            {
                var ftpResponse = webEx.Response as FtpWebResponse;
                if (ftpResponse != null)
                {
                    this.responseCode = (long)ftpResponse.StatusCode;
                    this.error = ftpResponse.StatusDescription;
                    SetAsDone();
                }
                else
                {
                    this.error = webEx.Status.ToString();
                    SetAsDone();
                }
            }
            else
            {
                this.error = ex.Message;
                SetAsDone();
            }
        }

        /// <summary>
        /// Runs once the request stream is open. It copies the upload source into the stream,
        /// closes the stream, then chains to OnResponse. Any failure is routed to OnException.
        /// </summary>
        private void OnRequestStream(IAsyncResult result)
        {
            try
            {
                var request = result.AsyncState as System.Net.FtpWebRequest;

                var requestStream = request.EndGetRequestStream(result);

                uploadProgress = 0;

                try
                {
                    if (uploadFile != null)
                    {
                        byte[] buffer = new byte[BufferSize];

                        int bytesRead;
                        long totalBytes = uploadFile.Length;
                        long totalBytesRead = 0;
                        while ((bytesRead = uploadFile.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            requestStream.Write(buffer, 0, bytesRead);
                            totalBytesRead += bytesRead;
                            // For a 15360-byte file the loop writes 6144, 6144 and 3072 bytes,
                            // giving progress of 0.4, 0.8 and 1.0. An empty file skips the loop,
                            // so no division by zero occurs.
                            uploadProgress = (float)totalBytesRead / totalBytes;
                        }
                    }
                    else if (uploadData != null)
                    {
                        int bytesOffset = 0;
                        int remainingBytes = uploadData.Length;
                        while (remainingBytes > 0)
                        {
                            // For example, 10000 bytes are written as 6144 and then 3856.
                            int bytesToWrite = Math.Min(remainingBytes, BufferSize);
                            requestStream.Write(uploadData, bytesOffset, bytesToWrite);
                            bytesOffset += bytesToWrite;
                            remainingBytes -= bytesToWrite;
                            uploadProgress = (float)bytesOffset / uploadData.Length;
                        }
                    }
                }
                finally
                {
                    // The request stream is closed even if the copy throws, which ends the upload
                    // body before the response is requested.
                    requestStream.Close();
                }

                uploadProgress = 1;

                request.BeginGetResponse(OnResponse, request);
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
            finally
            {
                // Runs on success and on failure alike, so the upload source is released and the
                // byte array dropped once the body has been sent or the send has failed.
                DisposeUploadFile();
                uploadData = null;
                DisposeDownloadFile();
            }
        }

        private void OnResponse(IAsyncResult result)
        {
            // Any upload body has been fully sent by the time a response arrives.
            uploadProgress = 1;

            var request = result.AsyncState as System.Net.FtpWebRequest;

            try
            {
                var response = request.EndGetResponse(result) as FtpWebResponse;

                try
                {
                    responseUrl = response.ResponseUri.ToString();

                    using (var responseStream = response.GetResponseStream())
                    {
                        long totalBytes = response.ContentLength;
                        long bytesRead = 0;

                        // Sometimes the content length is -1 because the responses are chunked.
                        // Fallback to the download size, which we already got before.
                        if (totalBytes == -1)
                        {
                            // For RETR this is the size fetched beforehand. For other commands
                            // downloadSize is also -1, so progress updates are skipped below.
                            totalBytes = downloadSize;
                        }

                        responseLength = totalBytes;

                        // Requests built with a file path stream the body straight into that file
                        // and leave Data null. Otherwise the body is collected in a MemoryStream
                        // and copied into downloadedData.
                        Stream writeStream = downloadFile;
                        MemoryStream memStream = null;
                        if (writeStream == null)
                        {
                            writeStream = memStream = new MemoryStream();
                        }

                        try
                        {
                            byte[] buffer = new byte[BufferSize];
                            int bufferReadCount;
                            while ((bufferReadCount = responseStream.Read(buffer, 0, buffer.Length)) != 0)
                            {
                                writeStream.Write(buffer, 0, bufferReadCount);
                                bytesRead += bufferReadCount;
                                // Skips progress updates when the length is unknown (-1) or zero,
                                // avoiding a division by zero or a negative value; progress then
                                // jumps straight to 1 at the end.
                                if (totalBytes > 0)
                                    downloadProgress = (float)bytesRead / totalBytes;
                            }

                            if (memStream != null)
                                downloadedData = memStream.ToArray();
                        }
                        finally
                        {
                            if (memStream != null)
                            {
                                memStream.Dispose();
                                memStream = null;
                            }
                        }
                    }

                    responseCode = (long)response.StatusCode;
                    // Reached only when neither ContentLength nor downloadSize was known before
                    // reading, so ContentLength is read again after the body.
                    if (responseLength == -1)
                        responseLength = response.ContentLength;
                }
                finally
                {
                    // The response is closed even if reading fails, before the exception reaches
                    // OnException.
                    response.Close();
                }

                downloadProgress = 1;
                SetAsDone();
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
            finally
            {
                // The download file is closed on both success and failure, so it keeps whatever
                // bytes were written before an error.
                DisposeDownloadFile();
            }
        }

        private void DisposeUploadFile()
        {
            // The stream is closed and nulled under the lock, so a second caller finds null and
            // does nothing.
            lock (fileDisposalLock)
            {
                if (uploadFile != null)
                {
                    uploadFile.Close();
                    uploadFile.Dispose();
                    uploadFile = null;
                }
            }
        }

        private void DisposeDownloadFile()
        {
            lock (fileDisposalLock)
            {
                if (downloadFile != null)
                {
                    downloadFile.Close();
                    downloadFile.Dispose();
                    downloadFile = null;
                }
            }
        }

        /// <summary>
        /// Takes a snapshot under the lock because Abort removes each request from activeRequests,
        /// taking the same lock, while this loop runs.
        /// </summary>
        internal static void StopRequests()
        {
            FtpWebRequest[] requests;
            lock (activeRequests)
                requests = activeRequests.ToArray();

            for (int i = 0; i < requests.Length; ++i)
                requests[i].Abort();

            activeRequests.Clear();
        }

        /// <summary>
        /// Abort is called only if the request is not already aborted, because Abort throws on a
        /// second call. The underlying request is then dropped and both file streams are closed.
        /// </summary>
        public void Dispose()
        {
            if (!isAborted)
                Abort();

            ftpRequest = null;

            DisposeUploadFile();
            DisposeDownloadFile();
        }

        /// <summary>
        /// FTP has no request headers, so the call only logs a warning and otherwise has no effect.
        /// </summary>
        public void SetRequestHeader(string name, string value)
        {
            UnityEngine.Debug.LogWarningFormat("Attempted to set request header [{0}] for a FTP request, which is not supported.", name);
        }

        public void Start()
        {
            // The abort check runs first, so a request that was aborted before starting throws
            // with the abort message.
            CheckAborted();
            CheckStarted();

            isStarted = true;
            downloadProgress = 0;
            uploadProgress = 0;

            StartRequest();
        }

        /// <summary>
        /// Does not set isDone itself. It removes the request from activeRequests and aborts the
        /// underlying System.Net request, if that request has not been dropped by Dispose.
        /// </summary>
        public void Abort()
        {
            CheckAborted();

            isAborted = true;

            lock (activeRequests)
                activeRequests.Remove(this);

            if (ftpRequest != null)
                ftpRequest.Abort();
        }

        public static FtpWebRequest DownloadFile(string url, ICredentials credentials, string filePath)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            if (filePath == null)
                throw new ArgumentNullException("filePath");

            // A relative path is resolved against the current directory. File.Create then creates
            // or truncates the file when the request is built, not when it starts, and the handle
            // stays open until the transfer ends or Dispose runs.
            filePath = Path.GetFullPath(filePath);
            IOHelper.CreateParentDirectory(filePath);

            var fileStream = File.Create(filePath);
            return new FtpWebRequest(DownloadFileMethod, url, credentials) { downloadFile = fileStream };
        }

        public static FtpWebRequest UploadFile(string url, ICredentials credentials, string filePath)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            if (filePath == null)
                throw new ArgumentNullException("filePath");

            // Checking up front makes a missing file fail with ArgumentException at build time
            // rather than with an I/O error later. The file is opened for reading right away.
            if (!File.Exists(filePath))
                throw new ArgumentException("The specified file doesn't exist.", "filePath");

            var fileStream = File.OpenRead(filePath);
            return new FtpWebRequest(UploadFileMethod, url, credentials) { uploadFile = fileStream };
        }

        public static FtpWebRequest UploadBytes(string url, ICredentials credentials, byte[] uploadData)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            if (uploadData == null)
                throw new ArgumentNullException("uploadData");

            return new FtpWebRequest(UploadFileMethod, url, credentials) { uploadData = uploadData };
        }

        public static FtpWebRequest UploadText(string url, ICredentials credentials, string uploadText)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            if (uploadText == null)
                throw new ArgumentNullException("uploadText");

            // The text is encoded as UTF-8 and then uploaded like any byte array.
            var rawData = Encoding.UTF8.GetBytes(uploadText);
            return UploadBytes(url, credentials, rawData);
        }

        /// <summary>
        /// Sends RETR into memory, after a SIZE request; the reply is read from Data or Text once
        /// done.
        /// </summary>
        public static FtpWebRequest Get(string url, ICredentials credentials)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            return new FtpWebRequest(DownloadFileMethod, url, credentials);
        }

        public static FtpWebRequest Delete(string url, ICredentials credentials)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            return new FtpWebRequest(DeleteFileMethod, url, credentials);
        }

        /// <summary>
        /// The MKD request is preceded by an NLST probe, and it succeeds without change if the
        /// directory already exists.
        /// </summary>
        public static FtpWebRequest CreateDirectory(string url, ICredentials credentials)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            return new FtpWebRequest(MakeDirectoryMethod, url, credentials);
        }

        /// <summary>
        /// The NLST reply ends up in Data and Text.
        /// </summary>
        public static FtpWebRequest ListDirectory(string url, ICredentials credentials)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            return new FtpWebRequest(ListDirectoryMethod, url, credentials);
        }
    }
}
