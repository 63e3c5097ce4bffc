using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace CalmWeb
{
	public interface IWebRequest: IEnumerator, IDisposable
	{
		/// <summary>
		/// Gets or sets the method.
		/// </summary>
		/// <value>The method.</value>
		String Method { get; set; }

		/// <summary>
		/// Gets or sets the URL.
		/// </summary>
		/// <value>The URL.</value>
		String URL { get; set; }

		/// <summary>
		/// Gets or sets the timeout.
		/// </summary>
		/// <value>The timeout.</value>
		Int32 Timeout { get; set; }

		/// <summary>
		/// Gets or sets the request stream.
		/// </summary>
		/// <value>The request stream.</value>
		Stream RequestStream { get; set; }

		/// <summary>
		/// Gets or sets the response stream.
		/// </summary>
		/// <value>The response stream.</value>
		Stream ResponseStream { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the request stream should be closed after requesting is done.
		/// </summary>
		/// <value><c>true</c> if [close request stream]; otherwise, <c>false</c>.</value>
		Boolean CloseRequestStream { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the response stream should be closed after requesting is done.
		/// </summary>
		/// <value><c>true</c> if [close response stream]; otherwise, <c>false</c>.</value>
		Boolean CloseResponseStream { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="IWebRequest"/> is async.
		/// </summary>
		/// <value><c>true</c> if this <see cref="IWebRequest"/> is async; otherwise, <c>false</c>.</value>
		Boolean IsAsync { get; set; }

		/// <summary>
		/// Gets a value indicating whether web request is sent.
		/// </summary>
		/// <value><c>true</c> if this instance is sent; otherwise, <c>false</c>.</value>
		Boolean IsSent { get; }

		/// <summary>
		/// Gets a value indicating whether web request is done.
		/// </summary>
		/// <value><c>true</c> if this instance is done; otherwise, <c>false</c>.</value>
		Boolean IsDone { get; }

		/// <summary>
		/// Gets a value indicating whether web request has an error occured.
		/// </summary>
		/// <value><c>true</c> if this instance is error; otherwise, <c>false</c>.</value>
		Boolean IsError { get; }

		/// <summary>
		/// Gets a value indicating whether web request was aborted.
		/// </summary>
		/// <value><c>true</c> if this instance was aborted; otherwise, <c>false</c>.</value>
		Boolean WasAborted { get; }

		/// <summary>
		/// Gets the exception.
		/// </summary>
		/// <value>The exception.</value>
		Exception Exception { get; }

		/// <summary>
		/// Gets the response status code.
		/// </summary>
		/// <value>The response status code.</value>
		Int32 StatusCode { get; }

		/// <summary>
		/// Gets a value indicating whether [is status error].
		/// </summary>
		/// <value><c>true</c> if [is status error]; otherwise, <c>false</c>.</value>
		Boolean IsStatusError { get; }

		/// <summary>
		/// Gets the downloaded bytes.
		/// </summary>
		/// <value>The downloaded bytes.</value>
		Int64 DownloadedBytes { get; }

		/// <summary>
		/// Gets the bytes count to download.
		/// </summary>
		/// <value>The bytes to download.</value>
		Int64 BytesToDownload { get; }

		/// <summary>
		/// Gets the download progress [0-1].
		/// </summary>
		/// <value>The download progress.</value>
		Single DownloadProgress { get; }

		/// <summary>
		/// Gets the uploaded bytes.
		/// </summary>
		/// <value>The uploaded bytes.</value>
		Int64 UploadedBytes { get; }

		/// <summary>
		/// Gets the bytes count to upload.
		/// </summary>
		/// <value>The bytes to upload.</value>
		Int64 BytesToUpload { get; }

		/// <summary>
		/// Gets the upload progress [0-1].
		/// </summary>
		/// <value>The upload progress.</value>
		Single UploadProgress { get; }

		/// <summary>
		/// Occurs when the request is done.
		/// </summary>
		event WebRequestCallback Done;

		/// <summary>
		/// Sends the request.
		/// </summary>
		void Send();

		/// <summary>
		/// Aborts the request.
		/// </summary>
		void Abort();

		/// <summary>
		/// Returns the value of a particular HTTP request header.
		/// </summary>
		/// <param name="headerName">The name of the HTTP request header.</param>
		/// <returns>The value of a particular HTTP request header.</returns>
		string GetRequestHeader(string headerName);

		/// <summary>
		/// Sets the value of a particular HTTP request header.
		/// </summary>
		/// <param name="headerName">The name of the HTTP request header.</param>
		/// <param name="headerValue">The value of a particular HTTP request header.</param>
		void SetRequestHeader(string headerName, string headerValue);

		/// <summary>
		/// Returns all of the HTTP request headers available for a supplied URL.
		/// </summary>
		/// <returns>An associative array of all of the HTTP request headers available for a supplied URL.</returns>
		WebHeaderCollection GetRequestHeaders();

		/// <summary>
		/// Returns the value of a particular HTTP response header.
		/// </summary>
		/// <param name="headerName">The name of the HTTP response header.</param>
		/// <returns>The value of a particular HTTP response header.</returns>
		string GetResponseHeader(string headerName);

		/// <summary>
		/// Returns all of the HTTP response headers available for a supplied URL.
		/// </summary>
		/// <returns>An associative array of all of the HTTP response headers available for a supplied URL.</returns>
		WebHeaderCollection GetResponseHeaders();

		/// <summary>
		/// Blocks until web request is done.
		/// </summary>
		void WaitUntilDone();

		/// <summary>
		/// Blocks until web request is done with timeout
		/// </summary>
		/// <param name="timeout">Timeout, milliseconds</param>
		/// <returns>True when request ended, false on timeout</returns>
		bool WaitUntilDone(int timeout);
	}

	public enum WebExceptionStatus
	{
		/// <summary>
		/// When connect to destination is failed
		/// </summary>
		ConnectFailure,
		/// <summary>
		/// When connection has closed before a message was completly received
		/// </summary>
		ConnectionClosed,
		/// <summary>
		/// When connection has closed and KeepAlive persistence was set, but connection to destination is failed
		/// </summary>
		KeepAliveFailure,
		/// <summary>
		/// When expected length of received message greated than limit
		/// </summary>
		MessageLengthLimitExceeded,
		/// <summary>
		/// When destination is not DNS resolved
		/// </summary>
		NameResolutionFailure,
		/// <summary>
		/// When connection is pipeline
		/// </summary>
		PipelineFailure,
		/// <summary>
		/// When protocol error
		/// </summary>
		ProtocolError,
		/// <summary>
		/// When proxy is not DNS resolved
		/// </summary>
		ProxyNameResolutionFailure,
		/// <summary>
		/// When fail to receive from destination
		/// </summary>
		ReceiveFailure,
		/// <summary>
		/// When request was canceled
		/// </summary>
		RequestCanceled,
		/// <summary>
		/// When a request is not permitted by the proxy
		/// </summary>
		RequestProhibitedByProxy,
		/// <summary>
		/// When secure channel is failed for HTTPS
		/// </summary>
		SecureChannelFailure,
		/// <summary>
		/// When fail to send to destination
		/// </summary>
		SendFailure,
		/// <summary>
		/// When server responded with a status code not matching an HTTP protocol
		/// </summary>
		ServerProtocolViolation,
		/// <summary>
		/// When an exception was not raised
		/// </summary>
		Success,
		/// <summary>
		/// When destination is timeout
		/// </summary>
		Timeout,
		/// <summary>
		/// When trust failure on server certificate validation
		/// </summary>
		TrustFailure,
		/// <summary>
		/// When known status was not occurred
		/// </summary>
		UnknownError
	}

	public delegate void WebRequestCallback(IWebRequest webRequest);
}
