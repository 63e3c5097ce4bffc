using System.Collections;
using ResourceManager.Network.Requests;

namespace ResourceManager.Cloud
{
	/// <summary>
	/// Interface for bundle cloud management.
	/// 
	/// If you wish to implement your own ICloud implementation, remember to use <see cref="ResourceCloud.GetBundleCachePath"/>
	/// method to obtain a safe path for your downloaded bundle files.
	/// </summary>
	internal interface ICloud
	{
		IWebRequest CreatePlatformDirectory(string platformName);
		IWebRequest DownloadManifest(string platformName);
		IEnumerator DownloadBundleToCache(string platformName, string bundleID, uint crc);
		ResourceBundleLoadRequest DownloadBundle(string platformName, ResourceBundle resourceBundle, uint crc);
		IWebRequest UploadManifest(string platformName, CloudManifest manifest);
		IWebRequest UploadBundle(string platformName, string bundleID, string bundlePath);
		IWebRequest DeleteBundle(string platformName, string bundleID);
	}
}
