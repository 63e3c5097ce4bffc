/*
 * Declares a factory with a settable priority that creates web requests from a method and URL,
 * optionally with streams.
 */
using System;
using System.IO;

namespace CalmWeb
{
	public interface IWebRequestFactory
	{
		int Priority { get; set; }
		IWebRequest CreateWebRequest(String method, String url);
		IWebRequest CreateWebRequest(String method, String url, Stream requestStream, Stream responseStream);
	}
}
