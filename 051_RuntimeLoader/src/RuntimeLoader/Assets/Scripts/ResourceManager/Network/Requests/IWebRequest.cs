/*
 * Contract for an asynchronous web request that callers start, then poll through IsDone or iterate
 * as an IEnumerator, reading response code, error and payload before disposing it.
 */
using System;
using System.Collections;

namespace ResourceManager.Network.Requests
{
	internal interface IWebRequest : IEnumerator, IDisposable
	{
		string Method { get; set; }
		string URL { get; }
		string OriginalURL { get; }
		float DownloadProgress { get; }
		float UploadProgress { get; }
		bool IsStarted { get; }
		bool IsAborted { get; }
		bool IsDone { get; }
		long ResponseCode { get; }
		bool HasError { get; }
		string Error { get; }
		byte[] Data { get; }
		string Text { get; }

		void SetRequestHeader(string name, string value);
		void Start();
		void Abort();
	}
}
