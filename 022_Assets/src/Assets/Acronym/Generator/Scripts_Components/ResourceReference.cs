using System;
using LibraryContent;
using UnityEngine;

namespace Acronym
{
	/// <summary>
	/// A book's reference to one of its assets by path: loaded from Resources, or from a loaded asset bundle.
	/// </summary>
	[Serializable]
	public class ResourceReference
	{
		public string path;

		public ResourceRequest LoadAsync()
		{
			return Resources.LoadAsync( path );
		}

		public AssetBundleRequest LoadAsync_AB( string bundleName, string extension )
		{
			return LoadAsync_AB( bundleName, null, extension );
		}

		/// <summary>
		/// Loads "folder/path.extension" (or "path.extension" without a folder) from the bundle registered under the name.
		/// </summary>
		public AssetBundleRequest LoadAsync_AB( string bundleName, string folder, string extension )
		{
			AssetBundle bundle = AssetBundleManager.GetBundleByID( bundleName );
			string assetName = string.IsNullOrEmpty( folder ) ? path : folder + "/" + path;
			return bundle.LoadAssetAsync( assetName + "." + extension );
		}
	}
}
