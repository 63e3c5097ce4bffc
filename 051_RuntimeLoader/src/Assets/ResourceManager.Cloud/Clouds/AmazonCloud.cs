/*
 * Implements the cloud interface over Amazon S3 through AmazonHelper, storing every object under a
 * "platform/file" key in one bucket. Manifest upload and download, bundle upload and bundle
 * deletion return the helper's web request unchanged, and the caller waits on it and disposes it.
 * Bundle downloads instead run DownloadBundleRoutine. It writes into a .temp file beside the cache
 * path, checks the transport error and status code, and only then moves the file into place, so a
 * partial download never sits at the real cache path. DownloadBundle starts that routine and
 * returns a load request at once, while DownloadBundleToCache hands the unstarted routine to its
 * caller.
 */
using ResourceManager.Network.Requests;
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Utils;

namespace ResourceManager.Cloud.Clouds
{
	internal sealed class AmazonCloud : ICloud
	{
		private const string JsonContentType = "application/json";
		private const string BinaryContentType = "application/octet-stream";
		private const int PositiveCompletionReplyStart = 200;
		private const int PositiveCompletionReplyEnd = 299;

		/// <summary>
		/// Bucket, credentials and region passed to every AmazonHelper call; the constructor
		/// rejects null for all four.
		/// </summary>
		private readonly string bucketID;
		private readonly string keyID;
		private readonly string secretKey;
		private readonly string awsRegion;

		public AmazonCloud(string bucketID, string keyID, string secretKey, string awsRegion)
		{
			if(bucketID == null)
				throw new ArgumentNullException("bucketID");

			if(keyID == null)
				throw new ArgumentNullException("keyID");

			if(secretKey == null)
				throw new ArgumentNullException("secretKey");

			if(awsRegion == null)
				throw new ArgumentNullException("awsRegion");

			this.bucketID = bucketID;
			this.keyID = keyID;
			this.secretKey = secretKey;
			this.awsRegion = awsRegion;
		}

		/// <summary>
		/// loadRequest is null for cache-only downloads; every use is guarded, so in that case
		/// progress and outcome reach only the log.
		/// </summary>
		private IEnumerator DownloadBundleRoutine(ResourceBundleLoadRequest loadRequest, string bundleID, string objectPath, uint crc)
		{
			string bundleCachePath = ResourceCloud.GetBundleCachePath(bundleID, crc);
			// ResourceCloud decides whether to download by checking File.Exists on the cache path,
			// so the download goes to a sibling .temp file and a half-written file is never found
			// there.
			string bundleCachePathTemp = bundleCachePath + ".temp";
			var webRequest = AmazonHelper.DownloadS3File(keyID, secretKey, awsRegion, bucketID, objectPath, bundleCachePathTemp);

			// If the request cannot be started, only an error is logged and the routine ends,
			// leaving loadRequest untouched.
			if(webRequest == null)
			{
				Debug.LogErrorFormat("Failed to start download request to amazon cloud: {0}", objectPath);

				yield break;
			}

			// Polled once per frame; each pass copies the web request's progress onto the load
			// request.
			while(!webRequest.IsDone)
			{
				if(loadRequest != null)
					loadRequest.DownloadProgress = webRequest.DownloadProgress;

				yield return null;
			}

			if(webRequest.HasError)
			{
				string error = webRequest.Error;

				Debug.LogErrorFormat("Failed to download the amazon cloud bundle from: {0}\nError: {1}", objectPath, error);

				webRequest.Dispose();
				File.Delete(bundleCachePathTemp);

				if(loadRequest != null)
					loadRequest.SetFailed(string.Format("Failed to download resource bundle. Error: {0}", error));

				yield break;
			}

			// Read before Dispose. A request without a transport error can still return a status
			// such as 403 or 404, and the range check below rejects it.
			long responseCode = webRequest.ResponseCode;

			webRequest.Dispose();

			if(responseCode < 200 || responseCode > 299)
			{
				Debug.LogErrorFormat("Failed to download the amazon cloud bundle from: {0}\nResponse code: {1}", objectPath, responseCode);

				File.Delete(bundleCachePathTemp);

				if(loadRequest != null)
					loadRequest.SetFailed(string.Format("Failed to download resource bundle. Response code: {0}", responseCode));

				yield break;
			}

			// File.Move throws if the destination exists, so any older file at the cache path is
			// deleted first.
			File.Delete(bundleCachePath);
			File.Move(bundleCachePathTemp, bundleCachePath);

			// Hands the finished cache file and its CRC to the load request so it can open the
			// bundle.
			if(loadRequest != null)
				loadRequest.StartLoadingBundle(bundleCachePath, crc);
		}

		/// <summary>
		/// For example, platform "Android" and file "manifest.json" give the key
		/// "Android/manifest.json".
		/// </summary>
		private static string GetObjectPath(string platformName, string objectFileName)
		{
			return string.Format("{0}/{1}", platformName, objectFileName);
		}
		private static string GetBundlePath(string platformName, string bundleID)
		{
			string bundleFile = ResourceLoader.GetBundleFileNameFromID(bundleID);

			return GetObjectPath(platformName, bundleFile);
		}

		/// <summary>
		/// Returns null without issuing any request.
		/// </summary>
		public IWebRequest CreatePlatformDirectory(string platformName)
		{
			return null;
		}

		public IWebRequest DownloadManifest(string platformName)
		{
			string manifestPath = GetObjectPath(platformName, ResourceCloud.ManifestFileName);

			return AmazonHelper.DownloadS3(keyID, secretKey, awsRegion, bucketID, manifestPath);
		}
		/// <summary>
		/// Returns the routine unstarted; the caller must run it, as
		/// ResourceCloud.DownloadBundleToCache does through ResourceUpdater.
		/// </summary>
		public IEnumerator DownloadBundleToCache(string platformName, string bundleID, uint crc)
		{
			string bundlePath = GetBundlePath(platformName, bundleID);

			return DownloadBundleRoutine(null, bundleID, bundlePath, crc);
		}
		/// <summary>
		/// Returns with DownloadProgress 0; the coroutine updates progress and completes or fails
		/// the request later.
		/// </summary>
		public ResourceBundleLoadRequest DownloadBundle(string platformName, ResourceBundle resourceBundle, uint crc)
		{
			string bundleID = resourceBundle.AssetBundleID;
			string bundlePath = GetBundlePath(platformName, bundleID);
			var loadRequest = new ResourceBundleLoadRequest(resourceBundle)
			{
				DownloadProgress = 0,
			};

			ResourceUpdater.RunCoroutine(DownloadBundleRoutine(loadRequest, bundleID, bundlePath, crc));

			return loadRequest;
		}
		public IWebRequest UploadManifest(string platformName, CloudManifest manifest)
		{
			string manifestPath = GetObjectPath(platformName, ResourceCloud.ManifestFileName);
			string json = Json.Serialize(manifest);

			return AmazonHelper.UploadS3Text(keyID, secretKey, awsRegion, bucketID, manifestPath, JsonContentType, json);
		}
		public IWebRequest UploadBundle(string platformName, string bundleID, string bundlePath)
		{
			string bundleRemotePath = GetBundlePath(platformName, bundleID);

			return AmazonHelper.UploadS3File(keyID, secretKey, awsRegion, bucketID, bundleRemotePath, BinaryContentType, bundlePath);
		}
		public IWebRequest DeleteBundle(string platformName, string bundleID)
		{
			string bundlePath = GetBundlePath(platformName, bundleID);

			return AmazonHelper.DeleteS3(keyID, secretKey, awsRegion, bucketID, bundlePath);
		}
	}
}
