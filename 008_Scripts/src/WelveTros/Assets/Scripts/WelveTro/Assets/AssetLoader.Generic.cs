namespace WelveTro.Assets
{
    /// <summary>
    /// The typed loading methods of the asset loader.
    /// </summary>
    public static partial class AssetLoader
    {
        /// <summary>
        /// Attempts to find an asset load request.
        /// </summary>
        /// 
        /// <typeparam name="T">
        /// Asset type.
        /// </typeparam>
        /// 
        /// <param name="assetLink">
        /// The asset link.
        /// </param>
        /// 
        /// <returns>
        /// The asset load request, or null if not found or available.
        /// </returns>
        private static AssetLoadRequest<T> FindAssetLoadRequest<T>(IAssetLink assetLink)
            where T : UnityEngine.Object
        {
            UnityEngine.Object loadedAsset = FindLoadedAsset(assetLink);
            if (loadedAsset != null)
            {
                return new AssetLoadRequest<T>(loadedAsset as T);
            }

            AssetLoadRequest loadRequest;
            if (loadingAssets.TryGetValue(assetLink.AssetPath, out loadRequest))
            {
                return loadRequest as AssetLoadRequest<T>
                    ?? new AssetLoadRequest<T>(loadRequest, null);
            }

            return null;
        }

        /// <summary>
        /// Loads an asset.
        /// </summary>
        /// 
        /// <typeparam name="T">
        /// Asset type.
        /// </typeparam>
        ///
        /// <param name="assetLink">
        /// The asset link.
        /// </param>
        ///
        /// <returns>
        /// The asset, or null if it could not be loaded or was not found.
        /// </returns>
        internal static T LoadAsset<T>(IAssetLink assetLink)
            where T : UnityEngine.Object
        {
            return LoadAsset(assetLink, typeof(T)) as T;
        }

        /// <summary>
        /// Loads an asset. This is a special method which loads an asset without the usual
        /// runtime semantics.
        /// </summary>
        /// 
        /// <typeparam name="T">
        /// Asset type.
        /// </typeparam>
        ///
        /// <param name="assetLink">
        /// The asset link.
        /// </param>
        ///
        /// <returns>
        /// The asset, or null if it could not be loaded or was not found.
        /// </returns>
        internal static T LoadAssetForEditor<T>(IAssetLink assetLink)
            where T : UnityEngine.Object
        {
            return LoadAssetForEditor(assetLink, typeof(T)) as T;
        }
    }
}
