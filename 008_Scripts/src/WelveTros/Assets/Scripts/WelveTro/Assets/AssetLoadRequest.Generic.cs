using UnityEngine;


namespace WelveTro.Assets
{
    /// <summary>
    /// Asynchronous asset load request of a typed asset.
    /// </summary>
    /// 
    /// <typeparam name="T">
    /// Asset type.
    /// </typeparam>
    public class AssetLoadRequest<T> : AssetLoadRequest
        where T : UnityEngine.Object
    {
        /*
         * Properties
         */

        /// <summary>
        /// Gets the asset that was loaded.
        /// </summary>
        ///
        /// <value>
        /// The asset, or null if not loaded or to be available.
        /// </value>
        public new T Asset
        {
            get
            {
                return base.Asset as T;
            }
        }


        /*
         * Internal Constructors
         */

        /// <summary>
        /// Constructor for an asset load request based off an asset bundle request.
        /// </summary>
        ///
        /// <param name="assetBundleRequest">
        /// The asset bundle request.
        /// </param>
        internal AssetLoadRequest(AssetBundleRequest assetBundleRequest)
            : base(assetBundleRequest)
        {

        }

        /// <summary>
        /// Constructor for an asset load request based off a resource request.
        /// </summary>
        ///
        /// <param name="resourceRequest">
        /// The resource request.
        /// </param>
        internal AssetLoadRequest(ResourceRequest resourceRequest)
            : base(resourceRequest)
        {

        }

        /// <summary>
        /// Constructor for an asset load request based off an other asset load request.
        /// </summary>
        ///
        /// <param name="otherRequest">
        /// The other request.
        /// </param>
        /// 
        /// <param name="convertCallback">
        /// The conversion callback.
        /// </param>
        internal AssetLoadRequest(
            AssetLoadRequest otherRequest,
            AssetLoadConvertDelegate convertCallback)
            : base(otherRequest, convertCallback)
        {

        }

        /// <summary>
        /// Constructor for an asset load request based off a given asset.
        /// </summary>
        ///
        /// <param name="asset">
        /// The asset.
        /// </param>
        internal AssetLoadRequest(T asset)
            : base(asset)
        {

        }
    }
}
