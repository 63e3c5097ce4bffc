// Stand-in for Unity's UnityWebRequest (the 2017 API: Send and isError): really sends the request through
// System.Net.Http on a background task. isError is set when no reply came (no connection, aborted); an HTTP error
// status is a reply, read from responseCode.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        readonly Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        bool started;
        long received;
        long expected = -1;

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool isDone { get { return done; } }
        public bool isError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        /// <summary>
        /// Gives only 0 until done and then 1, where Unity reports the upload's progress in
        /// between.
        /// </summary>
        public float uploadProgress { get { return done ? 1f : 0f; } }

        public float downloadProgress
        {
            get
            {
                if (done) return 1f;
                long total = Interlocked.Read(ref expected);
                return total > 0 ? Mathf.Clamp01(Interlocked.Read(ref received) / (float)total) : 0f;
            }
        }

        public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }
        public string GetRequestHeader(string name) { return requestHeaders.TryGetValue(name, out string value) ? value : null; }

        public string GetResponseHeader(string name)
        {
            lock (responseHeaders) return responseHeaders.Where(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)).Select(h => h.Value).FirstOrDefault();
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            lock (responseHeaders) return new Dictionary<string, string>(responseHeaders);
        }

        /// <summary>Starts sending; isDone turns true when the reply has been read or the request failed.</summary>
        public void Send()
        {
            // Returns nothing, where Unity's Send gives an AsyncOperation that a coroutine can
            // yield on; callers of this stub have to poll isDone.
            started = true;
            Task.Run(Run);
        }

        async Task Run()
        {
            try
            {
                using (var message = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    if (uploadHandler != null && uploadHandler.data != null)
                    {
                        message.Content = new ByteArrayContent(uploadHandler.data);
                    }
                    foreach (var header in requestHeaders)
                    {
                        if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        {
                            if (message.Content == null) message.Content = new ByteArrayContent(new byte[0]);
                            message.Content.Headers.Remove(header.Key);
                            message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }

                    using (HttpResponseMessage reply = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                    {
                        responseCode = (long)reply.StatusCode;
                        lock (responseHeaders)
                        {
                            foreach (var header in reply.Headers.Concat(reply.Content.Headers)) responseHeaders[header.Key] = string.Join(", ", header.Value);
                        }
                        Interlocked.Exchange(ref expected, reply.Content.Headers.ContentLength ?? -1);
                        using (var body = await reply.Content.ReadAsStreamAsync(cancel.Token))
                        {
                            var buffer = new byte[16 * 1024];
                            int count;
                            while ((count = await body.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
                            {
                                // ReceiveData and Complete run on a thread-pool thread here,
                                // unlike Unity, which calls a script download handler on the main
                                // thread; a handler that touches scene objects can't count on that
                                // here.
                                downloadHandler?.ReceiveData(buffer, count);
                                Interlocked.Add(ref received, count);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                error = cancel.IsCancellationRequested ? "Request aborted" : e is TaskCanceledException ? "Request timeout" : e.InnerException?.Message ?? e.Message;
                isError = true;
            }
            finally
            {
                downloadHandler?.Complete();
                done = true;
            }
        }

        public void Abort()
        {
            if (done) return;
            cancel.Cancel();
            if (started) return;
            error = "Request aborted";
            isError = true;
            done = true;
        }

        public void Dispose()
        {
            Abort();
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }
    }
}
