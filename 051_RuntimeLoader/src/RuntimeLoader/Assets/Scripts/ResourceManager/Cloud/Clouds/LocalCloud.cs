/*
 * Implements cloud storage over a plain web endpoint, building every URL as endpoint, platform
 * name and optional file name, and issuing requests through WebRequest. Bundle downloads write to
 * a ".temp" file beside the cache path and move it into place only after success, so the cache
 * path never holds a partial file. DownloadBundle runs that routine through ResourceUpdater and
 * returns a load request it fills in; DownloadBundleToCache returns the same routine without a
 * load request for the caller to drive. A nested request type chains directory creation ahead of
 * an upload behind one IWebRequest.
 */
using System;
using System.IO;
using System.Collections;
using ResourceManager.Network;
using ResourceManager.Network.Requests;

namespace ResourceManager.Cloud.Clouds
{
	/// <summary>
	/// Implements <see cref="ICloud"/> using a simple local server. This is the easiest way to mimic cloud hosting
	/// if you just want to test locally, or even over LAN.
	/// </summary>
	internal sealed class LocalCloud : ICloud
	{
		/// <summary>
		/// Use this fallback endpoint if the endpoint url is null or empty.
		/// </summary>
		private const string FallbackCloudEndpoint = "http://localhost/";
		/// <summary>
		/// Start value for positive completion reply range in the HTTP protocol (1xx reply codes are informational only).
		/// </summary>
		private const int PositiveCompletionReplyStart = 200;
		/// <summary>
		/// End value for positive completion reply range in the HTTP protocol.
		/// </summary>
		private const int PositiveCompletionReplyEnd = 299;

		/// <summary>
		/// Null is rejected by the constructor, but an empty value is allowed and makes GetCloudURL
		/// use the fallback endpoint.
		/// </summary>
		private readonly string endpointURL;
		/// <summary>
		/// Passed unchanged to every WebRequest call; the constructor accepts null here.
		/// </summary>
		private readonly System.Net.ICredentials credentials;

		public LocalCloud(string endpointURL, System.Net.ICredentials credentials)
		{
			if (endpointURL == null)
			{
				throw new ArgumentNullException("endpointURL");
			}

			this.endpointURL = endpointURL;
			this.credentials = credentials;
		}

		/// <summary>
		/// The load request may be null when only caching is wanted, and then the routine just
		/// writes the file; otherwise it reports progress, then either failure or the cached path.
		/// </summary>
		private IEnumerator DownloadBundleRoutine(ResourceBundleLoadRequest loadRequest, string bundleID, string url, uint crc)
		{
			string bundleCachePath = ResourceCloud.GetBundleCachePath(bundleID, crc);
			// Downloading to a side file keeps any previously cached bundle intact until the new
			// one has fully arrived.
			string bundleCachePathTemp = bundleCachePath + ".temp";
			IWebRequest webRequest = WebRequest.DownloadFile(url, credentials, bundleCachePathTemp);
			if (webRequest == null)
			{
				UnityEngine.Debug.LogErrorFormat("Failed to start download request to local cloud: {0}", url);
				yield break;
			}

			webRequest.Start();
			// Polls once per frame, copying progress to the load request so callers can show it
			// while waiting.
			while (!webRequest.IsDone)
			{
				if (loadRequest != null)
				{
					loadRequest.DownloadProgress = webRequest.DownloadProgress;
				}

				yield return null;
			}

			if (webRequest.HasError)
			{
				string error = webRequest.Error;
				UnityEngine.Debug.LogErrorFormat(
					"Failed to download the local cloud bundle from: {0}\nError: {1}", url, error);
				webRequest.Dispose();

				// Removes the partial download so a failed attempt leaves nothing at the temp
				// path.
				File.Delete(bundleCachePathTemp);

				if (loadRequest != null)
				{
					loadRequest.SetFailed(string.Format("Failed to download resource bundle. Error: {0}", error));
				}

				yield break;
			}

			// The response code is read before Dispose because the request is not touched
			// afterwards.
			long responseCode = webRequest.ResponseCode;
			webRequest.Dispose();

			// Only 200 to 299 counts as success, so 204 passes while 404 deletes the temp file and
			// fails the load request.
			if (responseCode < PositiveCompletionReplyStart || responseCode > PositiveCompletionReplyEnd)
			{
				UnityEngine.Debug.LogErrorFormat(
					"Failed to download the local cloud bundle from: {0}\nResponse code: {1}", url, responseCode);

				File.Delete(bundleCachePathTemp);

				if (loadRequest != null)
				{
					loadRequest.SetFailed(string.Format("Failed to download resource bundle. Response code: {0}", responseCode));
				}

				yield break;
			}
			
			// File.Move throws when the destination exists, so the old cached copy is deleted
			// first.
			File.Delete(bundleCachePath);
			File.Move(bundleCachePathTemp, bundleCachePath);

			if (loadRequest != null)
			{
				loadRequest.StartLoadingBundle(bundleCachePath, crc);
			}
		}

		private string GetCloudURL(string platformName, string relativeUrl)
		{
			string endpointURL = string.IsNullOrEmpty(this.endpointURL) ? FallbackCloudEndpoint : this.endpointURL;
			if (endpointURL[endpointURL.Length - 1] != '/')
			{
				endpointURL += '/';
			}

			if (relativeUrl != null)
			{
				endpointURL += string.Format("{0}/{1}", platformName, relativeUrl);
			}
			else
			{
				endpointURL += platformName;
			}

			return endpointURL;
		}

		private string GetBundleURL(string platformName, string bundleID)
		{
			// The stored file name is derived from the bundle ID by ResourceLoader, so uploads,
			// downloads and deletes of one ID share one URL.
			string fileName = ResourceLoader.GetBundleFileNameFromID(bundleID);
			return GetCloudURL(platformName, fileName);
		}

		public IWebRequest CreatePlatformDirectory(string platformName)
		{
			string directoryURL = GetCloudURL(platformName, null);
			return WebRequest.CreateDirectory(directoryURL, credentials);
		}

		public IWebRequest DownloadManifest(string platformName)
		{
			string url = GetCloudURL(platformName, "manifest.json");
			// This request is started here, so callers get it already running.
			var webRequest = WebRequest.Get(url, credentials);
			if (webRequest != null)
			{
				webRequest.Start();
			}
			return webRequest;
		}

		public IEnumerator DownloadBundleToCache(string platformName, string bundleID, uint crc)
		{
			string bundleURL = GetBundleURL(platformName, bundleID);
			// Nothing runs until the caller iterates the returned enumerator, and with no load
			// request the result only lands in the cache.
			return DownloadBundleRoutine(null, bundleID, bundleURL, crc);
		}

		public ResourceBundleLoadRequest DownloadBundle(string platformName, ResourceBundle resourceBundle, uint crc)
		{
			var assetBundleID = resourceBundle.AssetBundleID;
			string bundleURL = GetBundleURL(platformName, assetBundleID);

			var loadRequest = new ResourceBundleLoadRequest(resourceBundle);
			// Set to zero before the routine starts so callers see defined progress before the
			// first frame.
			loadRequest.DownloadProgress = 0.0f;

			// The load request is returned immediately and updated later by the routine.
			ResourceUpdater.RunCoroutine(DownloadBundleRoutine(loadRequest, assetBundleID, bundleURL, crc));
			return loadRequest;
		}
		
		public IWebRequest UploadManifest(string platformName, CloudManifest manifest)
		{
			string url = GetCloudURL(platformName, "manifest.json");
			string manifestJson = Utils.Json.Serialize(manifest, false);
			return WebRequest.UploadText(url, credentials, manifestJson);
		}

		public IWebRequest UploadBundle(string platformName, string bundleID, string bundlePath)
		{
			string bundleURL = GetBundleURL(platformName, bundleID);
			return WebRequest.UploadFile(bundleURL, credentials, bundlePath);
		}

		public IWebRequest DeleteBundle(string platformName, string bundleID)
		{
			string bundleURL = GetBundleURL(platformName, bundleID);
			return WebRequest.Delete(bundleURL, credentials);
		}

		/// <summary>
		/// Presents an optional directory-creation request followed by an upload as a single
		/// request, starting the upload only once the directory step ends without error.
		/// </summary>
		private class UploadRequest : IWebRequest
		{
			private bool isStarted;
			private bool isAborted;
			private bool isDone;
			private string error;
			private IWebRequest createDirectoryRequest;
			private IWebRequest uploadRequest;

			public string Method
			{
				get { return uploadRequest.Method; }
				set { uploadRequest.Method = value; }
			}
			public string URL { get { return uploadRequest.URL; } }
			public string OriginalURL { get { return uploadRequest.OriginalURL; } }
			public float DownloadProgress { get { return uploadRequest.DownloadProgress; } }
			public float UploadProgress { get { return uploadRequest.UploadProgress; } }
			public bool IsStarted { get { return isStarted; } }
			public bool IsAborted { get { return isAborted; } }
			
			/// <summary>
			/// Each read advances the state machine through Update, so polling IsDone or MoveNext
			/// is what drives the upload forward.
			/// </summary>
			public bool IsDone
			{
				get
				{
					if (isDone)
					{
						return true;
					}
					Update();
					return isDone;
				}
			}
			
			/// <summary>
			/// Reports the directory request while it is pending, then the upload's code.
			/// </summary>
			public long ResponseCode
			{
				get
				{
					if (createDirectoryRequest != null)
					{
						return createDirectoryRequest.ResponseCode;
					}
					return uploadRequest.ResponseCode;
				}
			}
			
			public bool HasError { get { return error != null; } }
			public string Error { get { return error; } }
			/// <summary>
			/// Payload is withheld until the whole chain has finished.
			/// </summary>
			public byte[] Data { get { return isDone ? uploadRequest.Data : null; } }
			public string Text { get { return isDone ? uploadRequest.Text : null; } }
			object IEnumerator.Current { get { return null; } }

			public UploadRequest(IWebRequest createDirectoryRequest, IWebRequest uploadRequest)
			{
				this.createDirectoryRequest = createDirectoryRequest;
				this.uploadRequest = uploadRequest;
			}
			
			/// <summary>
			/// Returning true while unfinished lets a coroutine yield on this request until it
			/// completes.
			/// </summary>
			bool IEnumerator.MoveNext()
			{
				return !IsDone;
			}

			void IEnumerator.Reset()
			{
				// Can't reset
			}

			private void Update()
			{
				if (createDirectoryRequest != null)
				{
					if (createDirectoryRequest.IsDone)
					{
						if (createDirectoryRequest.HasError)
						{
							error = createDirectoryRequest.Error;
							// A 550 code whose error mentions "exists" clears the error, so an
							// already existing directory is treated as success.
							if (createDirectoryRequest.ResponseCode == 550L && error.Contains("exists"))
							{
								error = null;
							}
						}
						// Clearing the reference moves Update to the upload phase on its next call
						// and makes ResponseCode report the upload.
						createDirectoryRequest = null;

						if (error != null)
						{
							uploadRequest.Abort();
						}
						else
						{
							uploadRequest.Start();
						}
					}
				}
				else if (uploadRequest.IsDone)
				{
					if (uploadRequest.HasError)
					{
						error = uploadRequest.Error;
						
					}
					isDone = true;
				}
			}

			public void Dispose()
			{
				if (createDirectoryRequest != null) createDirectoryRequest.Dispose();
				if (uploadRequest != null) uploadRequest.Dispose();
				createDirectoryRequest = null;
				uploadRequest = null;
			}

			public void Abort()
			{
				// The flag makes repeated Abort calls do nothing.
				if (isAborted)
				{
					return;
				}

				isAborted = true;
				if (createDirectoryRequest != null) createDirectoryRequest.Abort();
				if (uploadRequest != null) uploadRequest.Abort();
			}

			public void SetRequestHeader(string name, string value)
			{
				uploadRequest.SetRequestHeader(name, value);
			}

			public void Start()
			{
				// Start runs at most once; it starts the directory step when present, otherwise
				// the upload directly.
				if (isStarted)
				{
					return;
				}
				
				isStarted = true;
				if (createDirectoryRequest != null)
				{
					createDirectoryRequest.Start();
				}
				else
				{
					uploadRequest.Start();
				}
			}
		}
	}
}
