using System;
using System.Collections;

using UnityEngine;


namespace WelveTro.Assets
{
    /// <summary>
    /// Asynchronous asset load request.
    /// </summary>
    public class AssetLoadRequest : IEnumerator
    {
        /*
         * Fields
         */

        /// <summary>
        /// True if the request is done.
        /// </summary>
        private bool isDone;

        /// <summary>
        /// True if the request is aborted.
        /// </summary>
        private bool isAborted;

        /// <summary>
        /// True if the request is fully done.
        /// </summary>
        private bool isFullyDone;

        /// <summary>
        /// The asset that was loaded.
        /// </summary>
        private UnityEngine.Object asset;

        /// <summary>
        /// The Unity asset bundle request.
        /// </summary>
        private AssetBundleRequest assetBundleRequest;

        /// <summary>
        /// The Unity resource request.
        /// </summary>
        private ResourceRequest resourceRequest;

        /// <summary>
        /// The other request used for conversion.
        /// </summary>
        private AssetLoadRequest otherRequest;

        /// <summary>
        /// The conversion callback function.
        /// </summary>
        private AssetLoadConvertDelegate convertCallback;

        /// <summary>
        /// Delegate which is called when the asset has loaded.
        /// </summary>
        internal Action doneCallback;


        /*
         * Properties
         */

        /// <summary>
        /// Gets a value indicating whether this <see cref="AssetLoadRequest" /> is done.
        /// </summary>
        ///
        /// <value>
        /// True if done, false if not.
        /// </value>
        public bool IsDone
        {
            get
            {
                CheckIfDone();
                return isDone;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="AssetLoadRequest" /> is aborted.
        /// </summary>
        ///
        /// <value>
        /// True if aborted, false if not.
        /// </value>
        public bool IsAborted
        {
            get
            {
                return isAborted;
            }
        }

        /// <summary>
        /// Gets the progress percentage (0.0 -> 1.0).
        /// </summary>
        ///
        /// <value>
        /// The progress.
        /// </value>
        public float Progress
        {
            get
            {
                if (isDone)
                {
                    return 1.0f;
                }
                else if (assetBundleRequest != null)
                {
                    return assetBundleRequest.progress;
                }
                else if (resourceRequest != null)
                {
                    return resourceRequest.progress;
                }
                else if (otherRequest != null)
                {
                    return otherRequest.Progress;
                }
                else
                {
                    // We should never get here, as every request will have an underlying Unity
                    // asset (or pseudo-asset) request, but just in case, return 100% progress.
                    return 1.0f;
                }
            }
        }

        /// <summary>
        /// Gets the asset that was loaded.
        /// </summary>
        ///
        /// <value>
        /// The asset, or null if not loaded or to be available.
        /// </value>
        public UnityEngine.Object Asset
        {
            get
            {
                CheckIfDone();
                return asset;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="AssetLoadRequest" /> is fully done.
        /// </summary>
        ///
        /// <value>
        /// <c>true</c> if this <see cref="IsFullyDone" /> is done; otherwise, <c>false</c>.
        /// </value>
        internal bool IsFullyDone
        {
            get
            {
                return isFullyDone;
            }
        }

        /// <summary>
        /// Always returns null. Only exists for use with the IEnumerator interface.
        /// </summary>
        ///
        /// <value>
        /// null.
        /// </value>
        object IEnumerator.Current
        {
            get
            {
                return null;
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
        {
            this.assetBundleRequest = assetBundleRequest;
            resourceRequest = null;
            otherRequest = null;
            convertCallback = null;
        }

        /// <summary>
        /// Constructor for an asset load request based off a resource request.
        /// </summary>
        ///
        /// <param name="resourceRequest">
        /// The resource request.
        /// </param>
        internal AssetLoadRequest(ResourceRequest resourceRequest)
        {
            assetBundleRequest = null;
            this.resourceRequest = resourceRequest;
            otherRequest = null;
            convertCallback = null;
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
        {
            assetBundleRequest = null;
            resourceRequest = null;
            this.otherRequest = otherRequest;
            this.convertCallback = convertCallback;
        }

        /// <summary>
        /// Constructor for an asset load request based off a given asset.
        /// </summary>
        ///
        /// <param name="asset">
        /// The asset.
        /// </param>
        internal AssetLoadRequest(UnityEngine.Object asset)
        {
            assetBundleRequest = null;
            resourceRequest = null;
            otherRequest = null;
            convertCallback = null;

            this.asset = asset;
            this.isDone = true;
            this.isFullyDone = true;
        }


        /*
         * IEnumerator Implementation
         */

        /// <summary>
        /// Advances the enumerator to the next element of the collection.
        /// </summary>
        ///
        /// <returns>
        /// True while the request is still in progress; false once it is done.
        /// </returns>
        bool IEnumerator.MoveNext()
        {
            return !IsDone;
        }

        /// <summary>
        /// Sets the enumerator to its initial position, which is before the first element in
        /// the collection. Does nothing.
        /// </summary>
        void IEnumerator.Reset()
        {

        }


        /*
         * Internal Methods
         */

        /// <summary>
        /// Checks if the request is done.
        /// </summary>
        private void CheckIfDone()
        {
            if (isFullyDone)
            {
                return;
            }

            if (assetBundleRequest != null)
            {
                if (assetBundleRequest.isDone)
                {
                    asset = assetBundleRequest.asset;
                    OnDone();
                }
            }
            else if (resourceRequest != null)
            {
                if (resourceRequest.isDone)
                {
                    asset = resourceRequest.asset;
                    OnDone();
                }
            }
            else if (otherRequest != null)
            {
                if (otherRequest.IsDone)
                {
                    try
                    {
                        UnityEngine.Object convertedAsset = otherRequest.asset;
                        if (convertedAsset != null)
                        {
                            try
                            {
                                if (convertCallback != null)
                                {
                                    asset = convertCallback(convertedAsset);
                                }
                                else
                                {
                                    asset = convertedAsset;
                                    convertedAsset = null;
                                }
                            }
                            finally
                            {
                                if (convertedAsset != null && asset != convertedAsset)
                                {
                                    AssetLoader.UnloadAssetWithoutReferences(convertedAsset);
                                }
                            }
                        }
                        else
                        {
                            asset = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogErrorFormat(
                            "Failed to convert asset: {0}\nSee below for more details.",
                            ex.Message);
                        Debug.LogException(ex);

                        asset = null;
                    }
                    finally
                    {
                        otherRequest = null;
                        OnDone(true);
                    }
                }
            }
            else
            {
                asset = null;
                OnDone();
            }
        }

        /// <summary>
        /// Called when the asset load request was done.
        /// </summary>
        private void OnDone(bool fullyDone = true)
        {
            if (fullyDone && !isFullyDone)
            {
                isFullyDone = true;

                if (isAborted)
                {
                    UnloadAbortedAsset(asset);
                    asset = null;
                }
            }

            if (!isDone)
            {
                isDone = true;

                // Invoke any callback subscribers.
                if (doneCallback != null)
                {
                    try
                    {
                        doneCallback();
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Unloads an asset that was loaded after an asset load request was aborted.
        /// </summary>
        ///
        /// <param name="asset">
        /// The asset that was loaded.
        /// </param>
        protected virtual void UnloadAbortedAsset(UnityEngine.Object asset)
        {
            AssetLoader.UnloadAssetWithoutReferences(asset);
        }

        /// <summary>
        /// Aborts the asset load request.
        /// </summary>
        public void Abort()
        {
            if (isDone)
            {
                return;
            }

            if (isAborted)
            {
                return;
            }

            isAborted = true;
            asset = null;
            OnDone(false);
        }
    }
}
