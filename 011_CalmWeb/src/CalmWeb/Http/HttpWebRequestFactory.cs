/*
 * Builds an HttpWebRequest for a method and URL. The two-argument form passes null for both
 * streams and leaves body and response handling to HttpWebRequest.
 */
using System;
using System.IO;

namespace CalmWeb.Http
{
	/// <summary>
	/// Creates HTTP(S) requests sent through System.Net.Http.
	/// </summary>
	public sealed class HttpWebRequestFactory : IWebRequestFactory
	{
		public int Priority { get; set; }

		public IWebRequest CreateWebRequest(String method, String url)
		{
			return new HttpWebRequest(method, url, null, null);
		}

		public IWebRequest CreateWebRequest(String method, String url, Stream requestStream, Stream responseStream)
		{
			return new HttpWebRequest(method, url, requestStream, responseStream);
		}
	}
}
