using UnityEngine;

namespace ResourceManager
{
	/// <summary>
	/// Loads asset bundle files for the resource bundles.
	/// </summary>
	internal static class AssetBundleLoader
	{
		/// <summary>
		/// Starts loading the asset bundle file, checked against the CRC unless it is zero.
		/// </summary>
		internal static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc)
		{
			return AssetBundle.LoadFromFileAsync(path, crc);
		}
	}
}
