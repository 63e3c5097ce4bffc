/*
 * Sends one HTTP request through a shared HttpClient and reports the result through flags,
 * progress counters, a wait handle and the Done callback. Send claims the request under a lock and
 * runs Perform, which buffers the request body, copies the headers, streams the response into
 * ResponseStream and turns any failure into a WebException. Finish stores that failure, closes the
 * streams if asked, marks the request done and raises Done. Abort takes the same lock, so it
 * either finishes a request that was never sent or cancels the one in flight.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace CalmWeb.Http
{
	/// <summary>
	/// A web request sent through System.Net.Http. An async request runs on a worker thread and raises Done there;
	/// a sync request runs in Send and raises Done on the calling thread before Send returns.
	/// </summary>
	public sealed class HttpWebRequest : IWebRequest
	{
		/// <summary>
		/// One client serves every request. Its own timeout is infinite, so the per-request
		/// Timeout, applied through the cancellation source, is the only time limit.
		/// </summary>
		private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler() { UseProxy = false })
		{
			Timeout = System.Threading.Timeout.InfiniteTimeSpan
		};

		private readonly object sync = new object();
		private readonly ManualResetEventSlim doneEvent = new ManualResetEventSlim(false);
		private readonly WebHeaderCollection requestHeaders = new WebHeaderCollection();
		private readonly WebHeaderCollection responseHeaders = new WebHeaderCollection();
		private CancellationTokenSource cancellation = new CancellationTokenSource();

		/// <summary>
		/// These are written on the worker thread and read from others; volatile keeps those reads
		/// current without taking the lock.
		/// </summary>
		private volatile bool isSent;
		private volatile bool isDone;
		private volatile bool wasAborted;
		private Exception exception;
		private int statusCode;
		private long downloadedBytes;
		private long bytesToDownload;
		private long uploadedBytes;
		private long bytesToUpload;

		public HttpWebRequest(String method, String url, Stream requestStream, Stream responseStream)
		{
			Method = method;
			URL = url;
			RequestStream = requestStream;
			ResponseStream = responseStream;
			IsAsync = true;
		}

		public String Method { get; set; }
		public String URL { get; set; }
		public Int32 Timeout { get; set; }
		public Stream RequestStream { get; set; }
		public Stream ResponseStream { get; set; }
		public Boolean CloseRequestStream { get; set; }
		public Boolean CloseResponseStream { get; set; }
		public Boolean IsAsync { get; set; }

		public Boolean IsSent { get { return isSent; } }
		public Boolean IsDone { get { return isDone; } }
		public Boolean IsError { get { return exception != null; } }
		public Boolean WasAborted { get { return wasAborted; } }
		public Exception Exception { get { return exception; } }
		public Int32 StatusCode { get { return statusCode; } }
		public Boolean IsStatusError { get { return statusCode >= 400; } }
		public Int64 DownloadedBytes { get { return Interlocked.Read(ref downloadedBytes); } }
		public Int64 BytesToDownload { get { return bytesToDownload; } }
		/// <summary>
		/// Without a Content-Length, bytesToDownload stays 0 and progress jumps from 0 to 1 on
		/// completion. With one, 4096 of 16384 bytes gives 0.25.
		/// </summary>
		public Single DownloadProgress { get { return bytesToDownload > 0 ? (float)DownloadedBytes / bytesToDownload : (isDone ? 1f : 0f); } }
		public Int64 UploadedBytes { get { return uploadedBytes; } }
		public Int64 BytesToUpload { get { return bytesToUpload; } }
		/// <summary>
		/// uploadedBytes is set only once the response headers arrive, so upload progress goes
		/// straight from 0 to 1.
		/// </summary>
		public Single UploadProgress { get { return bytesToUpload > 0 ? (float)uploadedBytes / bytesToUpload : (statusCode != 0 || isDone ? 1f : 0f); } }

		public event WebRequestCallback Done;

		public object Current { get { return null; } }

		/// <summary>
		/// True while the request runs, so a coroutine yielding this request waits until Finish
		/// sets isDone.
		/// </summary>
		public bool MoveNext()
		{
			return !isDone;
		}

		public void Reset()
		{
			throw new NotSupportedException();
		}

		public void Send()
		{
			// A second Send throws, and so does a Send after Abort, because Abort also sets
			// isSent.
			lock (sync)
			{
				if (isSent || isDone)
				{
					throw new InvalidOperationException("The request has already been sent.");
				}
				isSent = true;
			}

			if (IsAsync)
			{
				Task.Run(async () => Finish(await Perform()));
			}
			else
			{
				// Perform runs on a pool task while the caller blocks for its result, so Finish
				// and Done run on the calling thread.
				Finish(Task.Run(() => Perform()).GetAwaiter().GetResult());
			}
		}

		public void Abort()
		{
			bool notSent;
			lock (sync)
			{
				if (isDone || wasAborted)
				{
					return;
				}
				wasAborted = true;
				notSent = !isSent;
				isSent = true;
			}

			// If the request was never sent there is no worker, so it is finished here. Otherwise
			// the token is cancelled and Perform reports the abort.
			if (notSent)
			{
				Finish(new WebException(WebExceptionStatus.RequestCanceled, "The request was aborted.", null));
			}
			else
			{
				cancellation.Cancel();
			}
		}

		public string GetRequestHeader(string headerName)
		{
			return requestHeaders.Get(headerName);
		}

		public void SetRequestHeader(string headerName, string headerValue)
		{
			requestHeaders.Set(headerName, headerValue);
		}

		public WebHeaderCollection GetRequestHeaders()
		{
			return requestHeaders;
		}

		public string GetResponseHeader(string headerName)
		{
			return responseHeaders.Get(headerName);
		}

		public WebHeaderCollection GetResponseHeaders()
		{
			return responseHeaders;
		}

		public void WaitUntilDone()
		{
			doneEvent.Wait();
		}

		public bool WaitUntilDone(int timeout)
		{
			// Any negative timeout waits without limit, because ManualResetEventSlim treats -1 as
			// infinite.
			return timeout < 0 ? doneEvent.Wait(-1) : doneEvent.Wait(timeout);
		}

		public void Dispose()
		{
			if (isDone)
			{
				cancellation.Dispose();
			}
		}

		// Sends the request and reads its response; returns the failure, or null.
		private async Task<Exception> Perform()
		{
			Exception failure = null;
			try
			{
				// Timeout is in milliseconds; zero or a negative value means no limit.
				if (Timeout > 0)
				{
					cancellation.CancelAfter(Timeout);
				}
				CancellationToken token = cancellation.Token;

				using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(Method), URL))
				{
					if (RequestStream != null)
					{
						// The whole body is read into memory so that its length is known for
						// bytesToUpload.
						MemoryStream body = new MemoryStream();
						await RequestStream.CopyToAsync(body, token);
						bytesToUpload = body.Length;
						message.Content = new ByteArrayContent(body.ToArray());
					}

					foreach (KeyValuePair<String, String> header in requestHeaders)
					{
						// Content-Length is skipped because the content sets it. A header rejected
						// on the request, such as Content-Type, is moved to the content headers,
						// replacing any earlier value. It is dropped when there is no body.
						if (String.Equals(header.Key, "Content-Length", StringComparison.OrdinalIgnoreCase) || message.Headers.TryAddWithoutValidation(header.Key, header.Value))
						{
							continue;
						}
						if (message.Content != null)
						{
							message.Content.Headers.Remove(header.Key);
							message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
						}
					}

					// ResponseHeadersRead returns as soon as the headers arrive, so the body can
					// be streamed and counted below.
					using (HttpResponseMessage response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token))
					{
						uploadedBytes = bytesToUpload;
						foreach (KeyValuePair<String, IEnumerable<String>> header in response.Headers)
						{
							responseHeaders.Set(header.Key, String.Join(", ", header.Value));
						}
						foreach (KeyValuePair<String, IEnumerable<String>> header in response.Content.Headers)
						{
							responseHeaders.Set(header.Key, String.Join(", ", header.Value));
						}
						bytesToDownload = response.Content.Headers.ContentLength ?? 0L;
						statusCode = (int)response.StatusCode;

						if (ResponseStream == null)
						{
							ResponseStream = new MemoryStream();
						}
						using (Stream content = await response.Content.ReadAsStreamAsync(token))
						{
							byte[] buffer = new byte[16384];
							int read;
							while ((read = await content.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
							{
								await ResponseStream.WriteAsync(buffer, 0, read, token);
								// Interlocked, because DownloadedBytes is read from other threads
								// during the transfer.
								Interlocked.Add(ref downloadedBytes, read);
							}
						}
					}
				}
			}
			catch (OperationCanceledException e)
			{
				// Both Abort and the CancelAfter timer end up here; wasAborted tells them apart.
				failure = wasAborted
					? new WebException(WebExceptionStatus.RequestCanceled, "The request was aborted.", e)
					: new WebException(WebExceptionStatus.Timeout, "The request timed out.", e);
			}
			catch (HttpRequestException e)
			{
				failure = new WebException(GetStatus(e.HttpRequestError), e.Message, e);
			}
			catch (Exception e)
			{
				failure = new WebException(WebExceptionStatus.UnknownError, e.Message, e);
			}

			return failure;
		}

		private static WebExceptionStatus GetStatus(HttpRequestError error)
		{
			switch (error)
			{
				case HttpRequestError.NameResolutionError: return WebExceptionStatus.NameResolutionFailure;
				case HttpRequestError.ConnectionError: return WebExceptionStatus.ConnectFailure;
				case HttpRequestError.SecureConnectionError: return WebExceptionStatus.SecureChannelFailure;
				case HttpRequestError.ResponseEnded: return WebExceptionStatus.ConnectionClosed;
				case HttpRequestError.InvalidResponse: return WebExceptionStatus.ServerProtocolViolation;
				case HttpRequestError.ConfigurationLimitExceeded: return WebExceptionStatus.MessageLengthLimitExceeded;
				case HttpRequestError.ProxyTunnelError: return WebExceptionStatus.RequestProhibitedByProxy;
				default: return WebExceptionStatus.UnknownError;
			}
		}

		private void Finish(Exception failure)
		{
			// The outcome is stored before isDone and the event are set, so anyone waiting sees
			// the final state.
			exception = failure;

			if (CloseRequestStream && RequestStream != null)
			{
				RequestStream.Dispose();
			}
			if (CloseResponseStream && ResponseStream != null)
			{
				ResponseStream.Dispose();
			}

			isDone = true;
			doneEvent.Set();

			// The handler is copied to a local so a concurrent unsubscribe can't turn it null
			// between the check and the call.
			WebRequestCallback done = Done;
			if (done != null)
			{
				done(this);
			}
		}
	}
}
