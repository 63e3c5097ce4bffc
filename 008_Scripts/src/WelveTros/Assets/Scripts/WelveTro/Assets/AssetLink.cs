using System;

using UnityEngine;


namespace WelveTro.Assets
{
    /// <summary>
    /// An asset link is a link to an external Unity asset.
    /// </summary>
    /// 
    /// <typeparam name="T">
    /// Asset type.
    /// </typeparam>
    [Serializable]
    public abstract class AssetLink<T> : IAssetLink, ISerializationCallbackReceiver
        where T : UnityEngine.Object
    {
        /*
         * Fields
         */

        /// <summary>
        /// Name of the resource folder.
        /// </summary>
        private const string ResourcesFolder = "/Resources/";

        /// <summary>
        /// The path to the asset.
        /// </summary>
        [Tooltip("The path to the asset.")]
        [SerializeField]
        private string path;

        /// <summary>
        /// The GUID of the asset.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private string guid;

        /// <summary>
        /// The asset name.
        /// </summary>
        private string assetName;

        /// <summary>
        /// The asset extension.
        /// </summary>
        private string assetExtension;

        /// <summary>
        /// The resource path.
        /// </summary>
        private string resourcePath;

        /// <summary>
        /// The active asset load request (if any).
        /// </summary>
        protected AssetLoadRequest<T> loadRequest;

        /// <summary>
        /// The loaded asset (if any).
        /// </summary>
        protected T loadedAsset;


        /*
         * Properties
         */

        /// <summary>
        /// Gets or sets the asset path/file name.
        /// </summary>
        ///
        /// <value>
        /// The asset path/file name.
        /// </value>
        public string AssetPath
        {
            get
            {
                return path;
            }
            set
            {
                path = value
                    ?? throw new ArgumentNullException("value");

                GetDetailsFromPath();
            }
        }

        /// <summary>
        /// Gets the asset name.
        /// </summary>
        ///
        /// <value>
        /// The asset name.
        /// </value>
        public string AssetName
        {
            get
            {
                return assetName;
            }
        }

        /// <summary>
        /// Gets the file extension for the asset.
        /// </summary>
        /// 
        /// <value>
        /// The asset extension.
        /// </value>
        public string AssetExtension
        {
            get
            {
                return assetExtension;
            }
        }

        /// <summary>
        /// Gets the resource path, i.e the path that can be used with
        /// <code>Resources.Load<T>()</code>, or null if not available.
        /// </summary>
        /// 
        /// <value>
        /// The resource path.
        /// </value>
        public string ResourcePath
        {
            get
            {
                return resourcePath;
            }
        }

        /// <summary>
        /// Gets or sets the asset GUID.
        /// </summary>
        /// 
        /// <value>
        /// The GUID.
        /// </value>
        internal string AssetGuid
        {
            get
            {
                return guid;
            }
            set
            {
                guid = value;
            }
        }


        /*
         * Constructor(s)
         */

        /// <summary>
        /// Constructor for an asset link.
        /// </summary>
        /// 
        /// <param name="path">
        /// The asset path.
        /// </param>
        /// 
        /// <param name="guid">
        /// The GUID of the asset.
        /// </param>
        public AssetLink(string path, string guid)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            this.path = path;
            this.guid = guid;

            GetDetailsFromPath();
        }


        /*
         * ISerializationCallbackReceiver Implementation
         */

        /// <summary>
        /// Called after deserializing. Gets the asset's details.
        /// </summary>
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            GetDetailsFromPath();
        }

        /// <summary>
        /// Called before serializing. Does nothing.
        /// </summary>
        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {

        }


        /*
         * File Path Methods
         */

        /// <summary>
        /// Gets the asset details (file path, file name, extension, resource path) from the
        /// current path.
        /// </summary>
        private void GetDetailsFromPath()
        {
            if (string.IsNullOrEmpty(path))
            {
                assetName = string.Empty;
                assetExtension = string.Empty;
                resourcePath = null;
                return;
            }

            string fileName = path;
            int slashIndex = fileName.LastIndexOf('/');
            if (slashIndex != -1)
            {
                fileName = fileName.Substring(slashIndex + 1);
            }

            int extensionIndex = fileName.LastIndexOf('.');
            if (extensionIndex != -1)
            {
                assetName = fileName.Substring(0, extensionIndex);
                assetExtension = fileName.Substring(extensionIndex);
            }
            else
            {
                assetName = fileName;
                assetExtension = string.Empty;
            }

            int resourcesFolderIndex = path.IndexOf(ResourcesFolder);
            if (resourcesFolderIndex != -1)
            {
                resourcePath = path.Substring(resourcesFolderIndex + ResourcesFolder.Length);
                extensionIndex = resourcePath.LastIndexOf('.');
                if (extensionIndex != -1)
                {
                    resourcePath = resourcePath.Substring(0, extensionIndex);
                }
            }
            else
            {
                resourcePath = null;
            }
        }


        /*
         * Public Methods
         */

        /// <summary>
        /// Called when an asynchronous assset load is done.
        /// </summary>
        private void OnAsyncLoadDone()
        {
            loadedAsset = loadRequest.Asset;
            loadRequest = null;
            if (loadedAsset != null)
            {
                AssetLoader.RegisterReferencedAsset(loadedAsset);
            }
        }

        /// <summary>
        /// Loads the actual backing asset. This will block with no asynchronous
        /// operation.
        /// </summary>
        /// 
        /// <returns>
        /// The loaded asset, or null if it could not be loaded or was not found.
        /// </returns>
        public virtual T Load()
        {
            if (loadedAsset != null)
            {
                return loadedAsset;
            }

            loadedAsset = AssetLoader.LoadAsset<T>(this);
            if (loadedAsset != null)
            {
                AssetLoader.RegisterReferencedAsset(loadedAsset);
            }
            return loadedAsset;
        }

        /// <summary>
        /// Loads the actual backing asset asynchronously.
        /// </summary>
        /// 
        /// <returns>
        /// The asset load request.
        /// </returns>
        public virtual AssetLoadRequest<T> LoadAsync()
        {
            if (loadedAsset != null)
            {
                return new AssetLoadRequest<T>(loadedAsset);
            }

            if (loadRequest != null)
            {
                return loadRequest;
            }

            AssetLoadRequest<T> request = AssetLoader.LoadAssetAsync<T>(this);
            loadRequest = request;
            if (request != null)
            {
                if (request.IsDone)
                {
                    OnAsyncLoadDone();
                }
                else
                {
                    request.doneCallback += OnAsyncLoadDone;
                }
            }
            return request;
        }

        /// <summary>
        /// Loads the asset for use in the editor, but not for running (i.e. using)
        /// the asset in the editor as such.
        /// </summary>
        /// 
        /// <returns>
        /// The loaded asset, or null if not found or could not be loaded.
        /// </returns>
        public virtual T LoadForEditor()
        {
            return AssetLoader.LoadAssetForEditor<T>(this);
        }

        /// <summary>
        /// Unloads the asset bound to this link. Will immediately return if not curently
        /// loaded.
        /// </summary>
        public virtual void Unload()
        {
            if (loadRequest != null)
            {
                loadRequest.Abort();
                loadRequest = null;
            }

            if (loadedAsset != null)
            {
                AssetLoader.UnloadAsset(loadedAsset);
                loadedAsset = null;
            }
        }
    }
}
