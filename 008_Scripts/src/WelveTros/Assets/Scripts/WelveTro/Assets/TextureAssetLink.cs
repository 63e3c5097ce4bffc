using System;
using System.IO;

using UnityEngine;

using Path = System.IO.Path;


namespace WelveTro.Assets
{
    /// <summary>
    /// A link to a texture asset.
    /// </summary>
    [Serializable]
    public sealed class TextureAssetLink : AssetLink<Texture2D>
    {
        /// <summary>
        /// The file extension of compressed textures.
        /// </summary>
        private const string BytesExtension = ".bytes";


        /*
         * Properties
         */

        /// <summary>
        /// Gets a value indicating whether this
        /// <see cref="TextureAssetLink"/> is compressed.
        /// </summary>
        /// 
        /// <value>
        /// <c>true</c> if this <see cref="TextureAssetLink"/> is compressed;
        /// otherwise, <c>false</c>.
        /// </value>
        public bool IsCompressed
        {
            get
            {
                return string.Equals(AssetExtension, BytesExtension);
            }
        }


        /// <summary>
        /// Constructor for a new texture asset link.
        /// </summary>
        /// 
        /// <param name="path">
        /// The asset path.
        /// </param>
        /// 
        /// <param name="guid">
        /// The asset GUID.
        /// </param>
        public TextureAssetLink(string path, string guid)
            : base(path, guid)
        {

        }


        /// <summary>
        /// Called when an asynchronous assset load is done.
        /// </summary>
        private void OnAsyncLoadDone()
        {
            loadedAsset = loadRequest.Asset;
            loadRequest = null;

            if (loadedAsset != null)
            {
                TextureManager.RegisterReferencedTexture(loadedAsset);
            }
        }

        /// <summary>
        /// Loads the texture asset at runtime. This will block with no asynchronous
        /// operation.
        /// </summary>
        /// 
        /// <returns>
        /// The loaded texture, or null if invalid or could not be loaded or found.
        /// </returns>
        public override Texture2D Load()
        {
            if (IsCompressed)
            {
                if (loadedAsset != null)
                {
                    return loadedAsset;
                }

                loadedAsset = TextureManager.LoadTexture(this);
                if (loadedAsset != null)
                {
                    TextureManager.RegisterReferencedTexture(loadedAsset);
                }
                return loadedAsset;
            }
            else
            {
                if (!Application.isEditor)
                {
                    Debug.LogWarningFormat("Loading uncompressed texture: {0}", AssetPath);
                }

                return base.Load();
            }
        }

        /// <summary>
        /// Loads the texture asset at runtime, asynchronously.
        /// </summary>
        /// 
        /// <returns>
        /// The texture load request, or null if it could not be loaded or found.
        /// </returns>
        public override AssetLoadRequest<Texture2D> LoadAsync()
        {
            if (IsCompressed)
            {
                if (loadedAsset != null)
                {
                    return new AssetLoadRequest<Texture2D>(loadedAsset);
                }

                if (loadRequest != null)
                {
                    return loadRequest;
                }

                var request = TextureManager.LoadTextureAsync(this);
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
            else
            {
                if (!Application.isEditor)
                {
                    Debug.LogWarningFormat("Loading uncompressed texture: {0}", AssetPath);
                }

                return base.LoadAsync();
            }
        }

        /// <summary>
        /// Unloads the current texture asset.
        /// </summary>
        public override void Unload()
        {
            if (IsCompressed && loadedAsset != null)
            {
                TextureManager.UnloadTexture(loadedAsset);
                loadedAsset = null;
            }
            base.Unload();
        }
    }
}
