using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using CalmWeb;
using CalmWeb.Protocols.HTTP;
using Utils.Collections;

namespace BackendAPI.Helpers
{
	/// <summary>
	/// A request header structure.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct RequestHeader
	{
		public string name;
		public string value;

		public RequestHeader(string name, string value)
		{
			this.name = name;
			this.value = value;
		}
	}

	/// <summary>
	/// Helper methods related to requests over HTTP.
	/// </summary>
	internal static class RequestHelper
	{
		#region Internal Constants

		internal const string JsonContentType = "application/json";

		#endregion


		#region Private Constants

		private const string ErrorAccountAuthRequired = "ACCOUNT_AUTH_REQUIRED";
		private const string ErrorNoAccountAuthAllowed = "NO_ACCOUNT_AUTH_ALLOWED";
		private const string ErrorUnauthorizedAccess = "UNAUTHORIZED_ACCESS";
		private const string ErrorApplicationInfoMissing = "APPLICATION_INFO_MISSING";

		#endregion


		#region Private Static Fields

		private static List<IWebRequest> activeWebRequestList = new List<IWebRequest>();
		private static PriorityQueue<IWebRequest> webRequestQueue = new PriorityQueue<IWebRequest>();

		#endregion


		#region Private Static Methods

		private static void ApplyRequestHeaders(WebHeaderCollection requestHeaders,
			Session session, RequestHeader[] headers)
		{
			// Setup caller provided headers
			if (headers != null)
			{
				// A null array adds no caller headers.
				for (int count = 0; count < headers.Length; count++)
				{
					RequestHeader header = headers[count];
					requestHeaders.Set(header.name, header.value);
				}
			}


			// Set user-agent
			requestHeaders.Set(HttpRequestHeader.User_Agent, Configuration.UserAgent);

			// Set language
			requestHeaders.Set(HttpRequestHeader.Accept_Language, Configuration.AcceptedLanguagesString);


			// If the session is specified and provides an authorization header,
			// then we should set the authorization header here
			if (session != null)
			{
				// Without a header from the session the request goes out without Authorization,
				// the same as an anonymous request.
				string authorizationHeader = session.GetAuthorizationHeader();

				if (authorizationHeader != null)
					requestHeaders.Set(HttpRequestHeader.Authorization, authorizationHeader);
			}
		}

		private static void OnWebRequestDone(IWebRequest webRequest)
		{
			lock (activeWebRequestList)
			{
				// Remove does nothing for a request that is not tracked, such as a sync request
				// that finished inside Send.
				activeWebRequestList.Remove(webRequest);
				UpdateRequestQueue();
			}
		}

		private static void UpdateRequestQueue()
		{
			// Do anything we can to update the request queue
			lock (activeWebRequestList)
			while (activeWebRequestList.Count < Configuration.MaxConcurrentRequests &&
			       webRequestQueue.Count > 0)
			{
				IWebRequest request = webRequestQueue.Dequeue();

				// A request that finished while still queued is dropped here. A request that was
				// already sent is only tracked, never sent twice.
				if (!request.IsDone)
				{
					if (request.IsSent)
					{
						// Make sure its in our active list
						if (!activeWebRequestList.Contains(request))
							activeWebRequestList.Add(request);
					}
					else
					{
						// With IsAsync false, Done can fire inside Send, running OnWebRequestDone
						// and a nested UpdateRequestQueue on this thread before the check below.
						request.Send();

						// A sync request is already done here: it no longer takes a place.
						if (!request.IsDone && !activeWebRequestList.Contains(request))
							activeWebRequestList.Add(request);
					}
				}
			}
		}

		#endregion


		#region Internal Static Methods

		internal static bool CheckAccountSession(APIRequest request)
		{
			Session session = request.Session;

			// On failure the error is already set on the request, so callers only need to stop on
			// a false result.
			if (session == null || !session.IsAccountSession)
			{
				// No account -> Not allowed
				request.SetError(ErrorAccountAuthRequired);
				return false;
			}

			return true;
		}

		internal static bool CheckNoAccountSession(APIRequest request)
		{
			Session session = request.Session;

			// A null session counts as having no account, so anonymous callers pass this check.
			if (session != null && session.IsAccountSession)
			{
				// Account -> Not allowed
				request.SetError(ErrorNoAccountAuthAllowed);
				return false;
			}

			return true;
		}

		internal static bool CheckAdminRight(APIRequest request, string adminRight)
		{
			// Check: Does administrative account exist
			Session session = request.Session;

			if (session == null || !session.HasAdminRight(adminRight))
			{
				// No administrative rights to access this call
				request.SetError(ErrorUnauthorizedAccess);
				return false;
			}


			// OK! Administrative account authorised.
			return true;
		}

		internal static bool CheckAdminRights(APIRequest request, string[] adminRights)
		{
			// Check: Does administrative account exist
			Session session = request.Session;

			if (session == null || !session.HasAdminRights(adminRights))
			{
				// This action requires all specified access rights that the account doesn't have
				request.SetError(ErrorUnauthorizedAccess);
				return false;
			}


			// OK! Administrative account authorised.
			return true;
		}

		/// <summary>
		/// Checks that the application ID and version are set.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns>
		/// <c>true</c> if application ID and version are set; otherwise, <c>false</c>.
		/// </returns>
		internal static bool CheckApplicationSetup(APIRequest request)
		{
			// Values below 1 count as not set, so 0 means missing.
			if (Applications.ApplicationID < 1 || Applications.ApplicationVersion < 1)
			{
				// This call can only be done by App setting APPID and APPVERSION in API class
				request.SetError(ErrorApplicationInfoMissing);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Converts the specified query data to query string and gets the URL of
		/// the method.
		/// </summary>
		/// <param name="apiEndpoint">The API endpoint.</param>
		/// <param name="function">The API function to use.</param>
		/// <param name="query">The query data or <c>null</c>.</param>
		/// <returns>The absolute function URL.</returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="apiEndpoint"/> is <c>null</c>. -or-
		/// <paramref name="function"/> is <c>null</c>.
		/// </exception>
		public static string GetRequestUrl(string apiEndpoint, string function, QueryData query)
		{
			if (apiEndpoint == null)
				throw new ArgumentNullException("apiEndpoint");

			if (function == null)
				throw new ArgumentNullException("function");


			string queryString = (query != null ? query.ToString() : null);

			return GetRequestUrl(apiEndpoint, function, queryString);
		}

		/// <summary>
		/// Converts the specified query data to query string and gets the URL of
		/// the method.
		/// </summary>
		/// <param name="apiEndpoint">The API endpoint.</param>
		/// <param name="function">The API function to use.</param>
		/// <param name="query">The query string or <c>null</c>.</param>
		/// <returns>The absolute function URL.</returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="apiEndpoint"/> is <c>null</c>. -or-
		/// <paramref name="function"/> is <c>null</c>.
		/// </exception>
		public static string GetRequestUrl(string apiEndpoint, string function, string query)
		{
			if (apiEndpoint == null)
				throw new ArgumentNullException("apiEndpoint");

			if (function == null)
				throw new ArgumentNullException("function");


			string format = "{0}{1}";

			if (!apiEndpoint.EndsWith("/"))
				format = "{0}/{1}";


			string absoluteUrl = string.Format(format, apiEndpoint, function);

			// The query is appended exactly as given, with no separator added, so it must carry
			// its own leading character. An empty string counts the same as null.
			if (!string.IsNullOrEmpty(query))
				absoluteUrl += query;


			return absoluteUrl;
		}

		/// <summary>
		/// Makes a request.
		/// </summary>
		/// <param name="session">
		/// The session or <c>null</c> to make an anonymous request.
		/// </param>
		/// <param name="priority">The request priority.</param>
		/// <param name="method">The method string.</param>
		/// <param name="url">The url string.</param>
		/// <param name="headers">
		/// The headers to use with the request or <c>null</c>.
		/// </param>
		/// <param name="doneCallback">The completed callback.</param>
		/// <returns>The web request interface.</returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="method"/> is <c>null</c>. -or-
		/// <paramref name="url"/> is <c>null</c>. -or-
		/// <paramref name="doneCallback"/> is <c>null</c>.
		/// </exception>
		public static IWebRequest MakeRequest(Session session, int priority,
			string method, string url, RequestHeader[] headers, WebRequestCallback doneCallback)
		{
			if (method == null)
				throw new ArgumentNullException("method");

			if (url == null)
				throw new ArgumentNullException("url");

			if (doneCallback == null)
				throw new ArgumentNullException("doneCallback");


			// Make request
			IWebRequest request = WebRequest.CreateRequest(method, url);

			// Timeout, mode and headers must all be set before enqueueing, because
			// UpdateRequestQueue may send the request straight away.
			request.Timeout = Configuration.RequestTimeout;
			request.IsAsync = !Configuration.PreferSyncRequests;


			// Apply request headers
			ApplyRequestHeaders(request.GetRequestHeaders(), session, headers);


			// Update the request when it finishes
			request.Done += doneCallback;
			// Both handlers must be attached before the request is enqueued, because the enqueue
			// may send it at once and a sync request raises Done inside Send.
			request.Done += OnWebRequestDone;


			// Enqueue the request and queue update to start it
			lock (activeWebRequestList)
			{
				webRequestQueue.Enqueue(request, priority);
				UpdateRequestQueue();
			}


			// Return IWebRequest reference for anyone else
			return request;
		}

		/// <summary>
		/// Makes a request and the response is written to the specified response stream.
		/// </summary>
		/// <param name="session">
		/// The session or <c>null</c> to make an anonymous request.
		/// </param>
		/// <param name="priority">The request priority.</param>
		/// <param name="method">The method string.</param>
		/// <param name="url">The url string.</param>
		/// <param name="headers">
		/// The headers to use with the request or <c>null</c>.
		/// </param>
		/// <param name="responseStream">
		/// The stream where the response is written.
		/// </param>
		/// <param name="closeResponseStream">
		/// <c>true</c> to close the response stream when the request is finished; otherwise,
		/// <c>false</c> to keep the stream open after the request is done.
		/// </param>
		/// <param name="doneCallback">The completed callback.</param>
		/// <returns>The web request interface.</returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="method"/> is <c>null</c>. -or-
		/// <paramref name="url"/> is <c>null</c>. -or-
		/// <paramref name="responseStream"/> is <c>null</c>. -or-
		/// <paramref name="doneCallback"/> is <c>null</c>.
		/// </exception>
		public static IWebRequest MakeRequest(Session session, int priority,
			string method, string url, RequestHeader[] headers, Stream responseStream,
			bool closeResponseStream, WebRequestCallback doneCallback)
		{
			if (method == null)
				throw new ArgumentNullException("method");

			if (url == null)
				throw new ArgumentNullException("url");

			if (responseStream == null)
				throw new ArgumentNullException("responseStream");

			if (doneCallback == null)
				throw new ArgumentNullException("doneCallback");


			// Make request
			IWebRequest request = WebRequest.CreateRequest(method, url, null, responseStream);

			request.Timeout = Configuration.RequestTimeout;
			request.IsAsync = !Configuration.PreferSyncRequests;

			request.CloseResponseStream = closeResponseStream;


			// Apply request headers
			ApplyRequestHeaders(request.GetRequestHeaders(), session, headers);


			// Update the request when it finishes
			request.Done += doneCallback;
			request.Done += OnWebRequestDone;


			// Enqueue the request and queue update to start it
			lock (activeWebRequestList)
			{
				webRequestQueue.Enqueue(request, priority);
				UpdateRequestQueue();
			}


			// Return IWebRequest reference for anyone else
			return request;
		}

		/// <summary>
		/// Makes a request with a JSON request body.
		/// </summary>
		/// <param name="session">
		/// The session or <c>null</c> to make an anonymous request.
		/// </param>
		/// <param name="priority">The request priority.</param>
		/// <param name="method">The method string.</param>
		/// <param name="url">The url string.</param>
		/// <param name="headers">
		/// The headers to use with the request or <c>null</c>.
		/// </param>
		/// <param name="jsonBody">
		/// The JSON body to send with the request or <c>null</c>.
		/// </param>
		/// <param name="doneCallback">The completed callback.</param>
		/// <returns>The web request interface.</returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="method"/> is <c>null</c>. -or-
		/// <paramref name="url"/> is <c>null</c>. -or-
		/// <paramref name="doneCallback"/> is <c>null</c>.
		/// </exception>
		public static IWebRequest MakeJsonBodyRequest(Session session,
			int priority, string method, string url, RequestHeader[] headers,
			string jsonBody, WebRequestCallback doneCallback)
		{
			if (method == null)
				throw new ArgumentNullException("method");

			if (url == null)
				throw new ArgumentNullException("url");

			if (doneCallback == null)
				throw new ArgumentNullException("doneCallback");


			Stream memoryStream = null;
			string contentType = null;


			// Convert to memory stream
			if (jsonBody != null)
			{
				// A null body sends no body, no Content-Type and no Content-Length. The stream is
				// created here, so MakeBodyRequest is told to close it.
				memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(jsonBody));
				contentType = JsonContentType;
			}


			// Make request
			return MakeBodyRequest(session, priority, method, url,
				headers, contentType, memoryStream, true, doneCallback);
		}

		/// <summary>
		/// Makes a request with the specified request body.
		/// </summary>
		/// <param name="session">
		/// The session or <c>null</c> to make an anonymous request.
		/// </param>
		/// <param name="priority">The request priority.</param>
		/// <param name="method">The method string.</param>
		/// <param name="url">The url string.</param>
		/// <param name="headers">
		/// The headers to use with the request or <c>null</c>.
		/// </param>
		/// <param name="contentType">The body content type.</param>
		/// <param name="requestBodyStream">
		/// The request body stream or <c>null</c>.
		/// </param>
		/// <param name="closeRequestStream">
		/// <c>true</c> to close the request body stream when the request is finished; 
		/// otherwise, <c>false</c> to keep the stream open after the request is done.
		/// </param>
		/// <param name="doneCallback">The completed callback.</param>
		/// <returns>The web request interface.</returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="method"/> is <c>null</c>. -or-
		/// <paramref name="url"/> is <c>null</c>. -or-
		/// <paramref name="doneCallback"/> is <c>null</c>.
		/// </exception>
		public static IWebRequest MakeBodyRequest(Session session, int priority,
			string method, string url, RequestHeader[] headers,
			string contentType, Stream requestBodyStream,
			bool closeRequestStream, WebRequestCallback doneCallback)
		{
			if (method == null)
				throw new ArgumentNullException("method");

			if (url == null)
				throw new ArgumentNullException("url");

			if (doneCallback == null)
				throw new ArgumentNullException("doneCallback");


			// Make request
			IWebRequest request = WebRequest.CreateRequest(method, url, requestBodyStream, null);

			request.Timeout = Configuration.RequestTimeout;
			request.IsAsync = !Configuration.PreferSyncRequests;
			request.CloseRequestStream = closeRequestStream;


			// Apply request headers
			WebHeaderCollection requestHeaders = request.GetRequestHeaders();
			ApplyRequestHeaders(requestHeaders, session, headers);


			// Apply request body content type
			if (!string.IsNullOrEmpty(contentType))
				requestHeaders.Set(HttpRequestHeader.Content_Type, contentType);

			if (requestBodyStream != null)
			{
				// The stream must support Length, or this throws NotSupportedException. The value
				// is in bytes, so the JSON body {"a":"é"} is 9 characters but gives a
				// Content-Length of 10.
				requestHeaders.Set(
					HttpRequestHeader.Content_Length,
					requestBodyStream.Length.ToString()
				);
			}


			// Update the request when it finishes
			request.Done += doneCallback;
			request.Done += OnWebRequestDone;


			// Enqueue the request and queue update to start it
			lock (activeWebRequestList)
			{
				webRequestQueue.Enqueue(request, priority);
				UpdateRequestQueue();
			}


			// Return IWebRequest reference for anyone else
			return request;
		}


		/// <summary>
		/// Aborts all requests.
		/// </summary>
		public static void AbortAllRequests()
		{
			// Quickly abort all queued requests and remove them from the queue --
			// this will also prevent finished requests being inserted to the request
			// queue because we removed their done event handler
			IWebRequest[] activeRequests;

			lock (activeWebRequestList)
			{
			foreach (IWebRequest queuedRequest in webRequestQueue)
			{
				// The handler is detached before Abort so that an aborted request cannot free a
				// slot and start another queued request while everything is being cleared.
				queuedRequest.Done -= OnWebRequestDone;
				queuedRequest.Abort();
			}

			webRequestQueue.Clear();


			// Quickly abort all active requests and remove them from the list
			// -- this will also prevent finished requests being re-inserted to the
			// request queue because we removed their done event handler
			activeRequests = activeWebRequestList.ToArray();
			activeWebRequestList.Clear();
			}

			// The snapshot is aborted after the lock is released, so any Done callbacks raised by
			// Abort run without it held. Requests that already finished are skipped.
			for (int count = 0; count < activeRequests.Length; count++)
			{
				IWebRequest activeRequest = activeRequests[count];

				if (!activeRequest.IsDone)
				{
					activeRequest.Done -= OnWebRequestDone;
					activeRequest.Abort();
				}
			}
		}

		#endregion
	}
}
