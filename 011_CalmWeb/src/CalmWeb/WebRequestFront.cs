using System;
using System.IO;
using System.Text;
using CalmWeb.Http;

namespace CalmWeb
{
	/// <summary>
	/// Creates web requests through the web request factory, and reads their responses.
	/// </summary>
	public static class WebRequest
	{
		private static readonly IWebRequestFactory factory = new HttpWebRequestFactory();

		public static IWebRequest CreateRequest(String method, String url)
		{
			return factory.CreateWebRequest(method, url);
		}

		/// <summary>
		/// Creates a request sending the request stream as its body (when not null) and writing its response to the
		/// response stream (when null, the response is kept in memory for <see cref="GetText"/>).
		/// </summary>
		public static IWebRequest CreateRequest(String method, String url, Stream requestStream, Stream responseStream)
		{
			return factory.CreateWebRequest(method, url, requestStream, responseStream);
		}

		/// <summary>
		/// Gets the response of a finished request as text (UTF-8), or null when it was written to a stream other
		/// than memory.
		/// </summary>
		public static String GetText(IWebRequest webRequest)
		{
			MemoryStream memory = webRequest.ResponseStream as MemoryStream;
			return memory != null ? Encoding.UTF8.GetString(memory.ToArray()) : null;
		}
	}
}
