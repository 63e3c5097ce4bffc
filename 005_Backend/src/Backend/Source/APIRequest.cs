using System;
using System.Net;
using System.IO;
using System.Threading;
using CalmWeb;
using Utils;
using BackendAPI.Helpers;

namespace BackendAPI
{
	/// <summary>
	/// Common inherited class for API requests. Enables manual handling of requests.
	/// </summary>
	public class APIRequest
	{
		#region Public delegates

		/// <summary>
		/// Delegate for the request done event, retrieved from the RequestDone static event.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="userData"></param>
		public delegate void RequestDoneDelegate(APIRequest request, object userData);

		/// <summary>
		/// Generic delegate for APIRequest request done events.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="request"></param>
		/// <param name="userData"></param>
		public delegate void RequestDoneDelegate<T>(APIRequest<T> request, object userData);

		#endregion Public delegates
		#region Internal delegates

		/// <summary>
		/// Return true to let the caller finish the request as successful. Return false to leave
		/// finishing to the callback.
		/// </summary>
		internal delegate bool InternalRequestSuccessDelegate<T>(APIRequest request, IWebRequest internalRequest, T result);

		internal delegate bool InternalDownloadSuccessDelegate(APIRequest request, IWebRequest internalRequest);

		internal delegate void InternalDownloadFailureDelegate(APIRequest request, IWebRequest internalRequest);

		#endregion Internal delegates
		#region Public constants

		public const string InvalidResponseError = "APIREQUEST_INVALID_RESPONSE";

		#endregion Public constants
		#region Private constants

		/// <summary>
		/// These IDs reach callers through Error and the error hooks, so renaming one changes what
		/// callers and handlers see.
		/// </summary>
		private readonly static string UnknownError = "UNKNOWN_ERROR";

		private readonly static string CancelledError = "APIREQUEST_CANCELLED";

		private readonly static string InternalServerError = "INTERNAL_SERVER_ERROR";

		private readonly static string UnauthorizedError = "UNAUTHORIZED_ACCESS";

		private readonly static string GenericNotFoundError = "NOT_FOUND";

		private readonly static string InvalidRequestArgsError = "WEBREQUEST_INVALID_REQUEST_ARGS";

		private readonly static string StatusDownloadingFile = "DOWNLOADING_FILE";

		private readonly static string StatusUploadingFile = "UPLOADING_FILE";

		private readonly static string StatusMakingDirectory = "MAKING_DIRECTORY";

		private readonly static string GetMethodVerb = "GET";

		private readonly static string PostMethodVerb = "POST";

		private readonly static string PutMethodVerb = "PUT";

		private readonly static string DeleteMethodVerb = "DELETE";

		private readonly static string FtpDownloadMethodVerb = "RETR";

		#endregion Private constants
		#region Private structs

		/// <summary>
		/// The error response received from the API server.
		/// </summary>
		[Serializable]
		private struct ErrorResponse
		{
			/// <summary>
			/// Filled from a JSON error body by field name. A body without a non-empty error is not
			/// treated as an error.
			/// </summary>
			public string error;

			public long? errorValue;

			private ErrorResponse(string error, long? errorValue)
			{
				this.error = error;
				this.errorValue = errorValue;
			}
		}

		#endregion Private structs
		#region Public events

		/// <summary>
		/// Invoked when any APIRequest finished running the Done action.
		/// </summary>
		public static event EventHandler RequestDone
		{
			// Static, so every APIRequest raises it, and a subscriber stays referenced until it is
			// removed.
			add
			{
				requestDoneInvoker += value;
			}
			remove
			{
				requestDoneInvoker -= value;
			}
		}

		#endregion Public events
		#region Private fields

		// Data
		int priority;
		Session session;

		// Response
		volatile bool isDone;
		bool isSuccessful;
		bool wasCancelled;
		string error;
		long? errorValue;
		Exception exception;

		// Internal requests
		APIRequest parentRequest;
		APIRequest childRequest;
		IWebRequest webRequest;

		// Status
		string statusID;

		// Callbacks
		RequestDoneDelegate doneAction;
		object userData;

		// Event invokers
		static EventHandler requestDoneInvoker;

		#endregion Private fields
		#region Public properties

		/// <summary>
		/// Get the session of this request, or null if the request is not bound to a session.
		/// </summary>
		public Session Session { get { return session; } }

		/// <summary>
		/// Priority of this request
		/// </summary>
		public int Priority
		{
			get
			{
				return priority;
			}

			// Read each time an internal web request is created, so a change does not affect one
			// that is already running.
			set
			{
				priority = value;
			}
		}

		/// <summary>
		/// Returns true if this request has finished.
		/// </summary>
		public bool IsDone { get { return isDone; } }

		/// <summary>
		/// If this request has finished, returns if it finished correctly or not.
		/// </summary>
		public bool IsSuccessful { get { return isSuccessful; } }

		/// <summary>
		/// If this request has finished, returns if it failed for some reason or not.
		/// </summary>
		public bool IsUnsuccessful { get { return !isSuccessful; } }

		/// <summary>
		/// If this request was aborted/cancelled, returns true.
		/// </summary>
		public bool WasCancelled { get { return wasCancelled; } }

		/// <summary>
		/// If this request has failed with an error, this is the error associated with it.
		/// Generally an "unknown error" or similar value if an exception was thrown.
		/// </summary>
		public string Error { get { return error; } }

		/// <summary>
		/// If this request failed with an error value, this is the error value.
		/// </summary>
		public long? ErrorValue { get { return errorValue; } }

		/// <summary>
		/// If this request failed because an exception was thrown, this is the exception.
		/// </summary>
		public Exception Exception { get { return exception; } }

		/// <summary>
		/// How many bytes of data the request has currently sent.
		/// </summary>
		public long CurrentUploadBytes
		{
			get
			{
				// Byte counts and progress come from the linked child request, else from the web
				// request, else 0. OnDone clears both links, so these read 0 after completion.
				if (childRequest != null)
				{
					return childRequest.CurrentUploadBytes;
				}

				return webRequest != null ? webRequest.UploadedBytes : 0L;
			}
		}

		/// <summary>
		/// The total byte count of data that the request has to send.
		/// </summary>
		public long TotalUploadBytes
		{
			get
			{
				if (childRequest != null)
				{
					return childRequest.TotalUploadBytes;
				}

				return webRequest != null ? webRequest.BytesToUpload : 0L;
			}
		}

		/// <summary>
		/// How many bytes of data the request has currently downloaded.
		/// </summary>
		public long CurrentDownloadBytes
		{
			get
			{
				if (childRequest != null)
				{
					return childRequest.CurrentDownloadBytes;
				}

				return webRequest != null ? webRequest.DownloadedBytes : 0L;
			}
		}

		/// <summary>
		/// The total byte count of data that the request has to download.
		/// </summary>
		public long TotalDownloadBytes
		{
			get
			{
				if (childRequest != null)
				{
					return childRequest.TotalDownloadBytes;
				}

				return webRequest != null ? webRequest.BytesToDownload : 0L;
			}
		}

		/// <summary>
		/// How many bytes of data the request has sent or received so far.
		/// </summary>
		public long CurrentBytes
		{
			get
			{
				if (childRequest != null)
				{
					return childRequest.CurrentBytes;
				}

				return webRequest != null ? (webRequest.UploadedBytes + webRequest.DownloadedBytes) : 0L;
			}
		}

		/// <summary>
		/// The total byte count of data that the request has to send and download.
		/// </summary>
		public long TotalBytes
		{
			get
			{
				if (childRequest != null)
				{
					return childRequest.TotalBytes;
				}

				return webRequest != null ? (webRequest.BytesToUpload + webRequest.BytesToDownload) : 0L;
			}
		}

		/// <summary>
		/// Returns the progress of uploading data, from 0.0f to 1.0f.
		/// </summary>
		public float UploadProgress
		{
			get
			{
				if (childRequest != null)
				{
					return childRequest.UploadProgress;
				}

				return webRequest != null ? webRequest.UploadProgress : 0.0f;
			}
		}

		/// <summary>
		/// Returns the progress of downloading data, from 0.0f to 1.0f.
		/// </summary>
		public float DownloadProgress
		{
			get
			{
				if (childRequest != null)
				{
					return childRequest.DownloadProgress;
				}

				return webRequest != null ? webRequest.DownloadProgress : 0.0f;
			}
		}

		/// <summary>
		/// Returns the average progress of uploading and downloading data, from 0.0f to 1.0f.
		/// </summary>
		public float Progress
		{
			get
			{
				if (childRequest != null)
				{
					return childRequest.Progress;
				}

				// A plain mean of both directions; for example, upload 1.0 and download 0.4 give
				// 0.7.
				return webRequest != null ? ((webRequest.UploadProgress + webRequest.DownloadProgress) * 0.5f) : 0.0f;
			}
		}

		/// <summary>
		/// Deprecated! Use StatusID instead!
		/// </summary>
		[Obsolete("The APIRequest.CurrentStatus property has been deprecated, and replaced by the new APIRequest.StatusID property.", true)]
		public string CurrentStatus { get { return StatusID; } }

		/// <summary>
		/// A string that represents a status that this request is currently going through.
		/// 
		/// This string is used for example when uploading user content, where the user created content can be created with the status ID "UPLOADING_FILE".
		/// 
		/// This string might be null for some requests that does not support status updates, or just otherwise no request status at the moment.
		/// </summary>
		public string StatusID
		{
			get
			{
				// Once SetStatus stores a non-null ID, the child's ID is no longer consulted.
				if (statusID != null)
				{
					return statusID;
				}

				else if (childRequest != null)
				{
					return childRequest.StatusID;
				}

				return null;
			}
		}

		/// <summary>
		/// Gets the current request status.
		/// </summary>
		public RequestStatus Status
		{
			get
			{
				if (isDone)
				{
					return RequestStatus.Finished;
				}

				if (childRequest != null)
				{
					return childRequest.Status;
				}

				// The phase is inferred from the bytes. Full upload progress means the response is
				// being read, any uploaded bytes mean the body is being sent, and otherwise the
				// request is still connecting. Done overrides everything, and a child's status
				// replaces this request's own.
				if (webRequest != null)
				{
					if (webRequest.UploadProgress >= 1.0f)
					{
						return RequestStatus.Downloading;
					}

					else if (webRequest.UploadedBytes > 0L)
					{
						return RequestStatus.Uploading;
					}
					
					return RequestStatus.Connecting;
				}

				return RequestStatus.None;
			}
		}

		/// <summary>
		/// Deprecated! Use Status instead!
		/// </summary>
		[Obsolete("The APIRequest.InternalStatus property has been deprecated, and replaced by the new APIRequest.Status property.", true)]
		public InternalRequestStatus InternalStatus { get { return InternalRequestStatus.None; } }
		
		/// <summary>
		/// Returns true if this request has some kind of response.
		/// </summary>
		public virtual bool HasResponse { get { return false; } }

		#endregion Public properties
		#region Construction and destruction

		protected APIRequest(Session session)
		{
			this.session = session;
		}

		internal APIRequest(Session session, RequestDoneDelegate doneAction, object userData) : this(session)
		{
			this.doneAction = doneAction;
			this.userData = userData;
		}

		#endregion Construction and destruction
		#region Core functions

		/// <summary>
		/// Passing null only clears the field. A non-null request is refused while another internal
		/// web request or a child request is still running, and a finished child is unlinked first,
		/// so at most one of webRequest and childRequest is active at a time.
		/// </summary>
		private void SetWebRequest(IWebRequest webRequest)
		{
			if (webRequest != null)
			{
				if (isDone)
				{
					// A request that finished before it was handed on here (a sync request) has already been handled.
					if (webRequest.IsDone)
						return;

					throw new InvalidOperationException("Unable to start more internal requests when this request has already finished.");
				}

				if (childRequest != null)
				{
					if (!childRequest.IsDone)
					{
						throw new InvalidOperationException("An internal request cannot be performed at the same time as a child request is still running.");
					}

					childRequest.parentRequest = null;
					childRequest = null;
				}

				if (this.webRequest != null && !this.webRequest.IsDone)
				{
					throw new InvalidOperationException("More than one internal request cannot be performed at the same time.");
				}
			}

			this.webRequest = webRequest;
		}

		/// <summary>
		/// The order matters. The done action runs first, while the child, parent and web request
		/// links are still in place. Then the links are cut in both directions, the web request is
		/// disposed, and the static RequestDone event fires last.
		/// </summary>
		void OnDone()
		{
			// Call OnRequestDone
			OnRequestDone();
			
			if (childRequest != null)
			{
				childRequest.parentRequest = null;
			}

			if (parentRequest != null)
			{
				parentRequest.SetChildRequest(null);
			}

			parentRequest = null;
			childRequest = null;

			if (webRequest != null)
			{
				webRequest.Dispose();
				webRequest = null;
			}

			// Invoke event
			EventHandler requestDoneInvoker = APIRequest.requestDoneInvoker;
			
			if (requestDoneInvoker != null)
			{
				try
				{
					requestDoneInvoker(this, EventArgs.Empty);
				}
				catch (Exception ex)
				{
					Logging.LogException(ex);
				}
			}
		}

		/// <summary>
		/// Runs grantedCallback at once when the session is not used, is absent or needs no
		/// reactivation. Otherwise it runs only after the session reports success. On failure the
		/// request is finished with the session's error ID before deniedCallback runs, so
		/// deniedCallback only has to clean up.
		/// </summary>
		void MakeSureSessionIsActive(bool useSession, Action grantedCallback, Action deniedCallback = null)
		{
			if (!useSession || session == null || !session.AccessShouldBeReactivated)
			{
				// No session or session activation not needed, immediately run callback
				grantedCallback();
			}
			else
			{
				// Try to reactivate session before running request
				session.MakeSureSessionIsActive((bool success, string errorID) => {

					if (success)
					{
						grantedCallback();
					}
					else
					{
						SetError(errorID);

						if (deniedCallback != null)
						{
							deniedCallback();
						}
					}
				});
			}
		}

		/// <summary>
		/// A JSON body with a non-empty error field counts as a failure even when the status code
		/// is not an error. Its error ID and value take precedence over the ID mapped from the
		/// status. Returns false only after an error has been set on the request.
		/// </summary>
		static bool DefaultRequestSuccessHandler(APIRequest request, IWebRequest webRequest, string responseText)
		{
			if (IsContentTypeMatching(webRequest.GetResponseHeader("Content-Type"), "application/json"))
			{
				// Try decoding response as error
				if (!String.IsNullOrEmpty(responseText))
				{
					ErrorResponse errorResponse;
					
					if (Json.TryDeserialize(responseText, false, out errorResponse) && !String.IsNullOrEmpty(errorResponse.error))
					{
						request.SetError(errorResponse.error, errorResponse.errorValue);

						return false;
					}
				}
			}

			if (webRequest.IsStatusError)
			{
				// NOTE: Should _always_ error on our backend side!

				string error = GetErrorFromStatus(webRequest.StatusCode, webRequest.URL);

				// Status codes and URL schemes with no mapping end as InvalidResponseError, for
				// example HTTP 503 or an ftps URL.
				if (String.IsNullOrEmpty(error))
				{
					error = APIRequest.InvalidResponseError;
				}

				request.SetError(error);

				return false;
			}

			return true;
		}

		static string GetDefaultMethod(string url)
		{
			int protocolEnd = url.IndexOf("://");

			if (protocolEnd != -1)
			{
				string protocol = url.Substring(0, protocolEnd).ToLowerInvariant();

				if (String.Equals(protocol, "http") || String.Equals(protocol, "https"))
				{
					return GetMethodVerb;
				}
				else if (String.Equals(protocol, "ftp") || String.Equals(protocol, "ftps"))
				{
					return FtpDownloadMethodVerb;
				}
			}

			return GetMethodVerb;
		}

		/// <summary>
		/// Walks the InnerException chain until it finds a CalmWeb.WebException. Returns null when
		/// there is none, and errorValue is always null.
		/// </summary>
		static string GetErrorFromException(Exception ex, out long? errorValue)
		{
			if (ex is CalmWeb.WebException)
			{
				return GetErrorFromException(ex as CalmWeb.WebException, out errorValue);
			}
			else if (ex.InnerException != null)
			{
				return GetErrorFromException(ex.InnerException, out errorValue);
			}

			errorValue = null;
			return null;
		}

		static string GetErrorFromException(CalmWeb.WebException ex, out long? errorValue)
		{
			errorValue = null;
			return GetErrorFromExceptionStatus(ex.Status);
		}

		static string GetErrorFromStatus(int statusCode, string url)
		{
			// Lowercased so the scheme test ignores case. Only http, https and ftp are mapped;
			// anything else returns null.
			url = url.ToLowerInvariant();

			if (url.StartsWith("http://") || (url.StartsWith("https://")))
			{
				return GetErrorFromHttpStatus((HttpStatusCode)statusCode);
			}
			else if (url.StartsWith("ftp://"))
			{
				return GetErrorFromFtpStatus((FtpStatusCode)statusCode);
			}
			
			return null;
		}

		/// <summary>
		/// Unlisted codes return null, which leaves the fallback to the caller.
		/// </summary>
		static string GetErrorFromHttpStatus(HttpStatusCode status)
		{
			switch (status)
			{
				case HttpStatusCode.BadRequest:
				case HttpStatusCode.LengthRequired:
				{
					return APIRequest.InvalidRequestArgsError;
				}

				case HttpStatusCode.MethodNotAllowed:
				case HttpStatusCode.Conflict:
				case HttpStatusCode.ExpectationFailed:
				case HttpStatusCode.InternalServerError:
				case HttpStatusCode.GatewayTimeout:
				{
					return APIRequest.InternalServerError;
				}

				case HttpStatusCode.Unauthorized:
				case HttpStatusCode.Forbidden:
				{
					return APIRequest.UnauthorizedError;
				}

				case HttpStatusCode.NotFound:
				{ 
					return APIRequest.GenericNotFoundError;
				}
			}
			
			return null;
		}

		static string GetErrorFromFtpStatus(FtpStatusCode status)
		{
			switch (status)
			{
				case FtpStatusCode.CommandSyntaxError:
				case FtpStatusCode.ArgumentSyntaxError:
				case FtpStatusCode.BadCommandSequence:
				{
					return APIRequest.InvalidRequestArgsError;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Never returns null, because unlisted statuses give UnknownError.
		/// </summary>
		static string GetErrorFromExceptionStatus(CalmWeb.WebExceptionStatus status)
		{
			switch (status)
			{
				case CalmWeb.WebExceptionStatus.ConnectFailure:
				case CalmWeb.WebExceptionStatus.ConnectionClosed:
				case CalmWeb.WebExceptionStatus.KeepAliveFailure:
				{
					return "WEBREQUEST_CONNECT_FAILURE";
				}

				case CalmWeb.WebExceptionStatus.MessageLengthLimitExceeded:
				{
					return "WEBREQUEST_MESSAGE_LIMIT_EXCEEDED";
				}

				case CalmWeb.WebExceptionStatus.NameResolutionFailure:
				case CalmWeb.WebExceptionStatus.ProxyNameResolutionFailure:
				{
					return "WEBREQUEST_DNS_FAILURE";
				}

				case CalmWeb.WebExceptionStatus.ProtocolError:
				{
					return "WEBREQUEST_PROTOCOL_ERROR";
				}

				case CalmWeb.WebExceptionStatus.ReceiveFailure:
				{
					return "WEBREQUEST_RECEIVE_FAILURE";
				}

				case CalmWeb.WebExceptionStatus.RequestCanceled:
				{
					return APIRequest.CancelledError;
				}

				case CalmWeb.WebExceptionStatus.RequestProhibitedByProxy:
				{
					return "WEBREQUEST_PROXY_PROHIBIT_REQUEST";
				}

				case CalmWeb.WebExceptionStatus.SecureChannelFailure:
				{
					return "WEBREQUEST_SECURE_CHANNEL_FAILURE";
				}

				case CalmWeb.WebExceptionStatus.SendFailure:
				{
					return "WEBREQUEST_SEND_FAILURE";
				}

				case CalmWeb.WebExceptionStatus.ServerProtocolViolation:
				{
					return APIRequest.InternalServerError;
				}

				case CalmWeb.WebExceptionStatus.Timeout:
				{
					return "WEBREQUEST_CONNECT_TIMEOUT";
				}

				case CalmWeb.WebExceptionStatus.TrustFailure:
				{
					return "WEBREQUEST_TRUST_FAILURE";
				}
			}

			return APIRequest.UnknownError;
		}

		/// <summary>
		/// Compares only the media type, so "application/json; charset=utf-8" matches
		/// "application/json". Whitespace is trimmed only when parameters follow, and a null header
		/// never matches.
		/// </summary>
		static bool IsContentTypeMatching(string contentType, string expectedContentType)
		{
			if (contentType == null)
			{
				return false;
			}
			
			int semiIndex = contentType.IndexOf(';');
			
			if (semiIndex != -1)
			{
				contentType = contentType.Substring(0, semiIndex).Trim();
			}

			return String.Equals(contentType, expectedContentType, StringComparison.OrdinalIgnoreCase);
		}

		#endregion Core functions
		#region Action functions

		/// <summary>
		/// doneAction and userData are cleared even if the callback throws, so the references are
		/// released.
		/// </summary>
		protected virtual void OnRequestDone()
		{
			try
			{
				// NOTE: If doneAction is set from OnRequest, it might be set here - that's okay
				if (doneAction != null)
				{
					Callbacks.ProcessCallback(this, doneAction, userData);
				}
			}
			finally
			{
				doneAction = null;
				userData = null;
			}
		}

		#endregion Action functions
		#region Internal functions

		/// <summary>
		/// Null detaches the current child. A child that is already done is not stored, so only an
		/// unfinished child is tracked. A non-null child is refused if it already has a parent, if
		/// this request is done, or while a web request is still running. A finished web request is
		/// dropped.
		/// </summary>
		internal void SetChildRequest(APIRequest apiRequest)
		{
			if (apiRequest != null)
			{
				if (apiRequest.parentRequest != null)
				{
					throw new ArgumentException("The request is already a child to another request.", "request");
				}

				if (isDone)
				{
					throw new InvalidOperationException("Unable to start more internal requests when this request has already finished.");
				}

				if (webRequest != null)
				{
					if (!webRequest.IsDone)
					{
						throw new InvalidOperationException("More than one internal request cannot be performed at the same time.");
					}
					
					// Remove finished request
					webRequest = null;
				}
			}

			if (apiRequest != null)
			{
				if (apiRequest.IsDone)
				{
					apiRequest = null;
				}
			}

			if (childRequest != null)
			{
				childRequest.parentRequest = null;
			}

			childRequest = apiRequest;

			if (apiRequest != null)
			{
				apiRequest.parentRequest = this;
			}
		}

		internal void MakeGetRequest<T>(string apiEndpoint, string function, QueryData query, InternalRequestSuccessDelegate<T> successCallback)
		{
			// The string cast selects the JSON-text overload, so a request without a body is not
			// serialized.
			MakeRequest(GetMethodVerb, apiEndpoint, function, (string)null, query, successCallback);
		}

		internal void MakePostRequest<T>(string apiEndpoint, string function, object body, QueryData query, InternalRequestSuccessDelegate<T> successCallback)
		{
			MakeRequest(PostMethodVerb, apiEndpoint, function, body, query, successCallback);
		}

		internal void MakePostRequest<T>(string apiEndpoint, string function, string jsonBody, QueryData query, InternalRequestSuccessDelegate<T> successCallback)
		{
			MakeRequest(PostMethodVerb, apiEndpoint, function, jsonBody, query, successCallback);
		}

		internal void MakePutRequest<T>(string apiEndpoint, string function, object body, QueryData query, InternalRequestSuccessDelegate<T> successCallback)
		{
			MakeRequest(PutMethodVerb, apiEndpoint, function, body, query, successCallback);
		}

		internal void MakePutRequest<T>(string apiEndpoint, string function, string jsonBody, QueryData query, InternalRequestSuccessDelegate<T> successCallback)
		{
			MakeRequest(PutMethodVerb, apiEndpoint, function, jsonBody, query, successCallback);
		}

		internal void MakeDeleteRequest<T>(string apiEndpoint, string function, QueryData query, InternalRequestSuccessDelegate<T> successCallback)
		{
			MakeRequest(DeleteMethodVerb, apiEndpoint, function, (string)null, query, successCallback);
		}

		internal void MakeRequest<T>(string method, string apiEndpoint, string function, object body, QueryData query, InternalRequestSuccessDelegate<T> successCallback)
		{
			string jsonBody = Json.Serialize(body, true);

			MakeRequest(method, apiEndpoint, function, jsonBody, query, successCallback);
		}

		internal void MakeRequest<T>(string method, string apiEndpoint, string function, string jsonBody, QueryData query, InternalRequestSuccessDelegate<T> successCallback)
		{
			MakeSureSessionIsActive(true, () => {

				string requestUrl = RequestHelper.GetRequestUrl(apiEndpoint, function, query);

				// The helper may finish the web request synchronously and run this callback before
				// it returns. The callback clears the field before finishing this request, so
				// OnDone does not dispose it; the outer SetWebRequest then finds both requests
				// done and returns without storing it.
				SetWebRequest(RequestHelper.MakeJsonBodyRequest(session, priority, method, requestUrl, null, jsonBody, (webRequest) => {

					// Consume request
					SetWebRequest(null);

					// Handle request
					try
					{
						if (!webRequest.IsError)
						{
							string responseText = CalmWeb.WebRequest.GetText(webRequest);
							// Stays true when there is no success callback, so a response that
							// passes the default checks finishes the request. If the callback
							// returns false without finishing the request itself, the request
							// stays unfinished.
							bool success = true;

							if (APIRequest.DefaultRequestSuccessHandler(this, webRequest, responseText))
							{
								if (successCallback != null)
								{
									// A T of string receives the raw body without JSON parsing.
									// Any other T must deserialize; a body that does not parse
									// finishes the request as an invalid response, and the
									// callback is not called.
									if (typeof(T).Equals(typeof(string)))
									{
										success = successCallback(this, webRequest, (T)(object)responseText);
									}
									else
									{
										T responseObject;

										if (Json.TryDeserialize<T>(responseText, false, out responseObject))
										{
											success = successCallback(this, webRequest, responseObject);
										}
										else
										{
											success = false;
											SetInvalidResponse();
										}
									}
								}
							}
							else
							{
								success = false;
							}

							// SetSuccess method is invoked here if a success method was invoked.
							// This way, the inherited class gets to act before the request is done.
							if (success)
							{
								SetSuccess();
							}
						}
						else if (webRequest.WasAborted)
						{
							SetCancelled();
						}
						else if (webRequest.Exception != null)
						{
							SetException(webRequest.Exception);
						}
						else
						{
							SetInvalidResponse();
						}
					}
					catch (Exception ex)
					{
						// Also catches exceptions thrown by the success callback. If the callback
						// had already finished the request, SetException does nothing.
						SetException(ex);
					}
				}));
			});
		}

		internal void MakeDownloadRequest(string apiEndpoint, string function, QueryData query, string filePath, BackendAPI.Helpers.RequestHeader[] headers, InternalDownloadSuccessDelegate successCallback)
		{
			string requestUrl = RequestHelper.GetRequestUrl(apiEndpoint, function, query);

			MakeDownloadRequest(GetMethodVerb, requestUrl, true, filePath, headers, successCallback);
		}

		internal void MakeDownloadRequest(string apiEndpoint, string function, QueryData query, Stream stream, bool closeStream, BackendAPI.Helpers.RequestHeader[] headers, InternalDownloadSuccessDelegate successCallback)
		{
			string requestUrl = RequestHelper.GetRequestUrl(apiEndpoint, function, query);

			MakeDownloadRequest(requestUrl, true, stream, closeStream, headers, successCallback);
		}

		internal void MakeDownloadRequest(string url, bool useSession, string filePath, BackendAPI.Helpers.RequestHeader[] headers, InternalDownloadSuccessDelegate successCallback)
		{
			string method = GetDefaultMethod(url);

			MakeDownloadRequest(method, url, useSession, filePath, headers, successCallback);
		}

		internal void MakeDownloadRequest(string method, string url, bool useSession, string filePath, BackendAPI.Helpers.RequestHeader[] headers, InternalDownloadSuccessDelegate successCallback)
		{
			string directoryPath = Path.GetDirectoryName(filePath);

			if (!String.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
			{
				Directory.CreateDirectory(directoryPath);
			}

			// Missing parent directories are created above, and File.Create overwrites any
			// existing file at filePath. The stream goes on with closeStream true, and on failure
			// the partly written file is deleted; a delete that fails is ignored.
			FileStream stream = File.Create(filePath);
				
				try {
					
					MakeDownloadRequest(method, url, useSession, (Stream)stream, true, headers, successCallback, (apiRequest, webRequest) => {
						
						// Try deleting file
						try
						{
							File.Delete(filePath);
						}
						catch
						{
						}
					});
				}
				catch
				{
					// If starting the download throws, the new file is closed and deleted before
					// the exception is passed on.
					stream.Dispose();

					try
					{
						File.Delete(filePath);
					}
					catch
					{
					}

					throw;
				}
			}

		internal void MakeDownloadRequest(string url, bool useSession, Stream stream, bool closeStream, BackendAPI.Helpers.RequestHeader[] headers, InternalDownloadSuccessDelegate successCallback, InternalDownloadFailureDelegate failureCallback = null)
		{
			string method = GetDefaultMethod(url);

			MakeDownloadRequest(method, url, useSession, stream, closeStream, headers, successCallback, failureCallback);
		}

		internal void MakeDownloadRequest(string method, string url, bool useSession, Stream stream, bool closeStream, BackendAPI.Helpers.RequestHeader[] headers, InternalDownloadSuccessDelegate successCallback, InternalDownloadFailureDelegate failureCallback = null)
		{
			MakeSureSessionIsActive(useSession, () => {

				// With useSession false the request is sent without a session, and the session is
				// not reactivated first.
				Session useSessionObject = useSession ? session : null;

				SetStatus(StatusDownloadingFile);

				SetWebRequest(RequestHelper.MakeRequest(useSessionObject, priority, method, url, headers, stream, closeStream, (webRequest) => {

					// Consume request
					SetWebRequest(null);

					// Handle request
					try
					{
						// Any status error counts as a failure here. On success the body stays in
						// the stream, and the callback gets only the web request.
						if (!webRequest.IsError && !webRequest.IsStatusError)
						{
							bool success = true;

							if (successCallback != null)
							{
								success = successCallback(this, webRequest);
							}

							// SetSuccess method is invoked here if a success method was invoked.
							// This way, the inherited class gets to act before the request is done.
							if (success)
							{
								SetSuccess();
							}
						}
						else
						{
							if (webRequest.IsStatusError)
							{
								bool respondedWithError = false;

								// On failure, a JSON error body wins. Next comes the ID mapped
								// from the status code, and last InvalidResponseError.
								if (IsContentTypeMatching(webRequest.GetResponseHeader("Content-Type"), "application/json"))
								{
									// Try decoding response as error
									string responseText = CalmWeb.WebRequest.GetText(webRequest);

									if (!String.IsNullOrEmpty(responseText))
									{
										ErrorResponse errorResponse;

										if (Json.TryDeserialize(responseText, false, out errorResponse) && !String.IsNullOrEmpty(errorResponse.error))
										{
											SetError(errorResponse.error, errorResponse.errorValue);

											respondedWithError = true;
										}
									}
								}

								if (!respondedWithError)
								{
									string error = GetErrorFromStatus(webRequest.StatusCode, webRequest.URL);

									if (String.IsNullOrEmpty(error))
									{
										error = APIRequest.InvalidResponseError;
									}

									SetError(error);
								}
							}
							else if (webRequest.Exception != null)
							{
								SetException(webRequest.Exception);
							}
							else
							{
								Logging.LogError("Unknown error in download request. Method: {0} URL: {1}", method, url);
								
								SetInvalidResponse();
							}

							// Runs after the error is recorded, so the request is already done
							// when the failure callback sees it. Its exceptions are logged and
							// dropped, so they cannot replace the recorded error.
							if (failureCallback != null)
							{
								try
								{
									failureCallback(this, webRequest);
								}
								catch (Exception ex)
								{
									Logging.LogException(ex);
								}
							}
						}
					}
					catch (Exception ex)
					{
						SetException(ex);

						if (failureCallback != null)
						{
							try
							{
								failureCallback(this, webRequest);
							}
							catch (Exception ex2)
							{
								Logging.LogException(ex2);
							}
						}
					}
				}));
			}, () => {

				// Session reactivation failed and MakeSureSessionIsActive has already set the
				// error. The stream is closed only if this request owns it. failureCallback
				// receives the webRequest field, which may be null at this point.
				if (closeStream)
				{
					stream.Dispose();
				}

				if (failureCallback != null)
				{
					try
					{
						failureCallback(this, webRequest);
					}
					catch (Exception ex)
					{
						Logging.LogException(ex);
					}
				}
			});
		}

		internal void PostUploadFile(string apiEndpoint, string function, QueryData query, string contentType, string filePath, InternalRequestSuccessDelegate<string> successCallback)
		{
			UploadFile(PostMethodVerb, apiEndpoint, function, query, contentType, filePath, successCallback);
		}
		
		internal void PostUploadFile(string apiEndpoint, string function, QueryData query, string contentType, Stream stream, bool closeStream, InternalRequestSuccessDelegate<string> successCallback)
		{
			UploadFile(PostMethodVerb, apiEndpoint, function, query, contentType, stream, closeStream, successCallback);
		}

		internal void PutUploadFile(string apiEndpoint, string function, QueryData query, string contentType, string filePath, InternalRequestSuccessDelegate<string> successCallback)
		{
			UploadFile(PutMethodVerb, apiEndpoint, function, query, contentType, filePath, successCallback);
		}
		
		internal void PutUploadFile(string apiEndpoint, string function, QueryData query, string contentType, Stream stream, bool closeStream, InternalRequestSuccessDelegate<string> successCallback)
		{
			UploadFile(PutMethodVerb, apiEndpoint, function, query, contentType, stream, closeStream, successCallback);
		}

		internal void UploadFile(string method, string apiEndpoint, string function, QueryData query, string contentType, string filePath, InternalRequestSuccessDelegate<string> successCallback)
		{
			string requestUrl = RequestHelper.GetRequestUrl(apiEndpoint, function, query);

			UploadFile(method, requestUrl, true, contentType, filePath, successCallback);
		}
		
		internal void UploadFile(string method, string apiEndpoint, string function, QueryData query, string contentType, Stream stream, bool closeStream, InternalRequestSuccessDelegate<string> successCallback)
		{
			string requestUrl = RequestHelper.GetRequestUrl(apiEndpoint, function, query);

			UploadFile(method, requestUrl, true, contentType, stream, closeStream, successCallback);
		}

		internal void PostUploadFile(string requestUrl, bool useSession, string contentType, string filePath, InternalRequestSuccessDelegate<string> successCallback)
		{
			UploadFile(PostMethodVerb, requestUrl, useSession, contentType, filePath, successCallback);
		}
		
		internal void PostUploadFile(string requestUrl, bool useSession, string contentType, Stream stream, bool closeStream, InternalRequestSuccessDelegate<string> successCallback)
		{
			UploadFile(PostMethodVerb, requestUrl, useSession, contentType, stream, closeStream, successCallback);
		}

		internal void PutUploadFile(string requestUrl, bool useSession, string contentType, string filePath, InternalRequestSuccessDelegate<string> successCallback)
		{
			UploadFile(PutMethodVerb, requestUrl, useSession, contentType, filePath, successCallback);
		}
		
		internal void PutUploadFile(string requestUrl, bool useSession, string contentType, Stream stream, bool closeStream, InternalRequestSuccessDelegate<string> successCallback)
		{
			UploadFile(PutMethodVerb, requestUrl, useSession, contentType, stream, closeStream, successCallback);
		}

		internal void UploadFile(string method, string requestUrl, bool useSession, string contentType, string filePath, InternalRequestSuccessDelegate<string> successCallback)
		{
			// The opened file is handed on with closeStream true. If session reactivation fails,
			// the stream is disposed there.
			FileStream stream = File.OpenRead(filePath);

			UploadFile(method, requestUrl, useSession, contentType, stream, true, successCallback);
		}
		
		internal void UploadFile(string method, string requestUrl, bool useSession, string contentType, Stream stream, bool closeStream, InternalRequestSuccessDelegate<string> successCallback)
		{
			MakeSureSessionIsActive(useSession, () => {

				Session useSessionObject = useSession ? session : null;

				SetStatus(StatusUploadingFile);

				SetWebRequest(RequestHelper.MakeBodyRequest(useSessionObject, priority, method, requestUrl, null, contentType, stream, closeStream, (webRequest) => {

					// Consume request
					SetWebRequest(null);

					// Handle request
					try
					{
						// Unlike MakeRequest, a response that is not a status error is not checked
						// for a JSON error body; the callback gets the raw text.
						if (!webRequest.IsError && !webRequest.IsStatusError)
						{
							string responseText = CalmWeb.WebRequest.GetText(webRequest);
							bool success = true;

							if (successCallback != null)
							{
								success = successCallback(this, webRequest, responseText);
							}

							// SetSuccess method is invoked here if a success method was invoked.
							// This way, the inherited class gets to act before the request is done.
							if (success)
							{
								SetSuccess();
							}
						}
						else
						{
							if (webRequest.IsStatusError)
							{
								bool respondedWithError = false;

								if (IsContentTypeMatching(webRequest.GetResponseHeader("Content-Type"), "application/json"))
								{
									// Try decoding response as error
									string responseText = CalmWeb.WebRequest.GetText(webRequest);

									if (!String.IsNullOrEmpty(responseText))
									{
										ErrorResponse errorResponse;

										if (Json.TryDeserialize(responseText, false, out errorResponse) && !String.IsNullOrEmpty(errorResponse.error))
										{
											SetError(errorResponse.error, errorResponse.errorValue);

											respondedWithError = true;
										}
									}
								}

								if (!respondedWithError)
								{
									string error = GetErrorFromStatus(webRequest.StatusCode, webRequest.URL);

									if (String.IsNullOrEmpty(error))
									{
										error = APIRequest.InvalidResponseError;
									}

									SetError(error);
								}
							}
							else if (webRequest.Exception != null)
							{
								SetException(webRequest.Exception);
							}
							else
							{
								Logging.LogError("Unknown error in upload request. Method: {0} URL: {1}", method, requestUrl);
								
								SetInvalidResponse();
							}
						}
					}
					catch (Exception ex)
					{
						SetException(ex);
					}
				}));
			}, () => {

				if (closeStream)
				{
					stream.Dispose();
				}
			});
		}

		internal void SetStatus(string statusID)
		{
			this.statusID = statusID;
		}

		/// <summary>
		/// The first of SetSuccess, SetError, SetException or SetCancelled wins, and later calls
		/// return without effect. isDone is set before OnDone so the done action and the
		/// RequestDone handlers see a finished request. It is volatile because WaitUntilDone polls
		/// it in a loop.
		/// </summary>
		internal void SetSuccess()
		{
			if (isDone)
			{
				return;
			}

			isSuccessful = true;
			isDone = true;

			OnDone();
		}

		internal void SetInvalidResponse()
		{
			SetError(APIRequest.InvalidResponseError);
		}

		internal void SetError(string error, long? errorValue = null)
		{
			if (isDone)
			{
				return;
			}

			// An empty error ID is replaced by UnknownError, so Error is never empty after
			// SetError has finished a request.
			if (String.IsNullOrEmpty(error))
			{
				Logging.LogError("APIRequest.SetError invoked without error!");

				error = APIRequest.UnknownError;
			}

			isSuccessful = false;
			this.error = error;
			this.errorValue = errorValue;
			isDone = true;

			// The session and Backend error hooks run before OnDone, so they see the error before
			// the done action does.
			if (session != null)
			{
				session.OnRequestError(error, errorValue);
			}

			Backend.OnRequestError(error, errorValue);

			OnDone();
		}

		internal void SetException(Exception exception)
		{
			if (isDone)
			{
				return;
			}

			if (exception == null)
			{
				Logging.LogError("APIRequest.SetException invoked without exception!");

				SetError(APIRequest.UnknownError);
			}
			else
			{
				isSuccessful = false;
				this.exception = exception;

				// An error ID that is already stored is kept. Otherwise one is derived from the
				// exception chain. If none is found, Error stays null, the error hooks are skipped
				// and only OnRequestException fires.
				if (String.IsNullOrEmpty(error))
				{
					error = GetErrorFromException(exception, out errorValue);
				}

				isDone = true;

				if (!String.IsNullOrEmpty(error))
				{
					if (session != null)
					{
						session.OnRequestError(error, errorValue);
					}

					Backend.OnRequestError(error, errorValue);
				}
				
				Backend.OnRequestException(exception);

				OnDone();
			}
		}

		internal void SetCancelled()
		{
			if (isDone)
			{
				return;
			}

			// Set before SetError so that WasCancelled is already true when the done action runs.
			// Error becomes CancelledError.
			wasCancelled = true;
			SetError(CancelledError);
		}

		/// <summary>
		/// Copies the outcome of another request onto this one. A cancelled req also carries
		/// CancelledError in Error, so it is copied through SetError and WasCancelled is not set
		/// here. A req that has not finished has none of these set, and this request ends as an
		/// invalid response.
		/// </summary>
		internal void DefaultHandleRequest(APIRequest req)
		{
			if (req == null)
			{
				throw new ArgumentNullException("req");
			}

			if (req == this)
			{
				throw new ArgumentException("Cannot pass ourselves as the request here. Try again.", "req");
			}

			if (req.IsSuccessful)
			{
				SetSuccess();
			}
			else if (req.Exception != null)
			{
				SetException(req.Exception);
			}
			else if (req.Error != null)
			{
				SetError(req.Error, req.ErrorValue);
			}
			else if (req.wasCancelled)
			{
				SetCancelled();
			}
			else
			{
				SetInvalidResponse();
			}
		}

		#endregion Internal functions
		#region Public functions

		/// <summary>
		/// Abort/cancel this request.
		/// What actually happens when a request has been aborted and either done,
		/// or immediately if no request is underway (a call to StartThreaded may be safely cancelled like this).
		/// </summary>
		public void Abort()
		{
			// Only repeated aborts are ignored. An abort after the request finished some other way
			// reaches SetCancelled, which then does nothing.
			if (wasCancelled)
			{
				// Already cancelled!
				return;
			}

			SetCancelled();

			if (webRequest != null)
			{
				webRequest.Abort();
			}
		}

		/// <summary>
		/// Waits until the request is done.
		/// Returns true if the request has finished, and false if the request was aborted.
		/// </summary>
		public bool WaitUntilDone()
		{
			return WaitUntilDone(-1, false);
		}

		/// <summary>
		/// Waits until the request is done.
		/// Returns true if the request has finished, and false if the request was aborted.
		/// 
		/// Pass throwExceptions as true to throw exceptions, if the request didn't succeed properly/didn't give any response.
		/// (If you don't pass throwExceptions as true, the response can instead be checked manually with this function's return value).
		/// </summary>
		/// <param name="throwExceptions"></param>
		public bool WaitUntilDone(bool throwExceptions)
		{
			return WaitUntilDone(-1, throwExceptions);
		}

		/// <summary>
		/// Waits until the request is done, or throws an exception if the request times out.
		/// Returns true if the request has finished, and false if the request was aborted.
		/// </summary>
		/// <param name="timeout">If greater than zero, the maximum amount of milliseconds to wait for the request to finish before throwing an exception</param>
		public bool WaitUntilDone(int timeout)
		{
			return WaitUntilDone(timeout, false);
		}

		/// <summary>
		/// Waits until the request is done, or throws an exception if the request times out.
		/// Returns true if the request has finished, and false if the request was aborted.
		/// 
		/// Pass throwExceptions as true to throw exceptions, if the request didn't succeed properly/didn't give any response.
		/// (If you don't pass throwExceptions as true, the response can instead be checked manually with this function's return value).
		/// </summary>
		/// <param name="timeout">If greater than zero, the maximum amount of milliseconds to wait for the request to finish before throwing an exception</param>
		/// <param name="throwExceptions">True if exceptions should be thrown if the wait function completes with an error(!)</param>
		public bool WaitUntilDone(int timeout, bool throwExceptions)
		{
			// A positive timeout sets a deadline, a negative one waits without limit, and zero
			// makes a single pass.
			DateTime endTime = timeout > 0 ? DateTime.UtcNow.AddMilliseconds(timeout) : DateTime.MaxValue;

			while (!isDone && DateTime.UtcNow < endTime)
			{
				int waitTimeout = 0;

				if (timeout > 0)
				{
					// Time left for the inner wait. For example, a 500 ms timeout with 120 ms
					// elapsed gives 380. The value is clamped at 0 once the deadline has passed.
					waitTimeout = (int)endTime.Subtract(DateTime.UtcNow).TotalMilliseconds;

					if (waitTimeout < 0)
					{
						waitTimeout = 0;
					}
				}
				else if (timeout < 0)
				{
					waitTimeout = -1;
				}

				// Waits on whichever inner request is running, then checks again. The 10 ms sleep
				// covers moments when no inner request is running but this request is not done
				// yet.
				if (webRequest != null && !webRequest.IsDone)
				{
					webRequest.WaitUntilDone(waitTimeout);
				}
				else if (childRequest != null && !childRequest.IsDone)
				{
					childRequest.WaitUntilDone(waitTimeout);
				}

				if (isDone || timeout == 0)
				{
					break;
				}

				Thread.Sleep(10);
			}

			// Nothing is thrown on timeout; the return value is false then. When throwing, the
			// error ID is preferred over the exception.
			if (isDone && throwExceptions && !isSuccessful)
			{
				if (!String.IsNullOrEmpty(error))
				{
					throw new BackendException("Error received from server: " + error);
				}
				else if (exception != null)
				{
					throw new BackendException(String.Format("An exception was thrown: {0} ({1})", exception.Message, exception.GetType().FullName), exception);
				}
				else
				{
					throw new BackendException("The request failed, but the reason is unknown. This means that the problem lies in the API dealing with an error incorrectly.");
				}
			}

			return isDone;
		}
		
		/// <summary>
		/// Returns the response, if this request has some kind of data response. Null if none.
		/// </summary>
		public virtual object GetResponse()
		{
			return null;
		}

		/// <summary>
		/// Gets the response if this APIRequest has a response. Returns true if the response was received properly.
		/// Will always fail if the request hasn't finished yet and received an error.
		/// For a synchronous request object, you must invoke the Perform method first to get a response.
		/// </summary>
		public bool TryGetResponse<T>(out T result)
		{
			object response = GetResponse();
			
			// A null response or one of another type gives false and default(T).
			if (response != null && response is T)
			{
				result = (T)response;
				
				return true;
			}

			result = default(T);
			
			return false;
		}

		#endregion Public functions
		#region Public enums

		/// <summary>
		/// Named request priorities, on the scale of <see cref="Priority"/>: a higher priority is sent sooner.
		/// </summary>
		public enum RequestPriority
		{
			Lowest = 0,
			Normal = 100,
			Highest = 1000
		}

		#endregion Public enums
		#region Internal short forms

		internal void MakePostRequest<T>(string apiEndpoint, string function, object body = null)
		{
			MakePostRequest<T>(apiEndpoint, function, body, null, null);
		}

		internal void MakeDeleteRequest<T>(string apiEndpoint, string function, QueryData query)
		{
			MakeDeleteRequest<T>(apiEndpoint, function, query, null);
		}

		#endregion Internal short forms
	}
}
