/*
 * Builds Texture2D objects from TextAsset data loaded through AssetLoader. CompressedTexture
 * supplies the flags and image bytes used for conversion. Finished textures are cached by asset
 * path, and pending asynchronous requests are also tracked by path, so repeated loads of one path
 * share a texture or a request. Callers register each use with RegisterReferencedTexture and
 * release it with UnloadTexture. When the count drops to zero, the texture is destroyed and
 * removed from the cache. UnloadTextureWithoutReferences destroys only textures that were never
 * registered, and aborted requests use it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WelveTro.Assets
{
    static class TextureManager
    {
        // Keyed by asset path, value is the loaded texture or a pending asynchronous request.
        static Dictionary<string, TextureLoadRequest> loadingTextures = new Dictionary<string, TextureLoadRequest>();
        /// <summary>
        /// Only ConvertTexture adds entries, and only UnloadTexture removes them, when the
        /// reference count reaches zero.
        /// </summary>
        static Dictionary<string, Texture2D> loadedTextures = new Dictionary<string, Texture2D>();

        // Keyed by asset instance ID, value is the reference count for that asset.
        static Dictionary<int, ReferencedTexture> referencedTextures = new Dictionary<int, ReferencedTexture>();

        class ReferencedTexture
        {
            int referenceCount;

            public int AddReference()
            {
                return ++referenceCount;
            }

            public int ReleaseReference()
            {
                return --referenceCount;
            }
        }

        /// <summary>
        /// Rebuilds a texture request from a TextAsset request plus a conversion callback, or wraps
        /// a texture that is already loaded.
        /// </summary>
        internal class TextureLoadRequest : AssetLoadRequest<Texture2D>
        {
            internal TextureLoadRequest(AssetBundleRequest assetBundleRequest) : base(assetBundleRequest)
            {
            }

            internal TextureLoadRequest(ResourceRequest resourceRequest) : base(resourceRequest)
            {
            }

            internal TextureLoadRequest(AssetLoadRequest otherRequest, AssetLoadConvertDelegate convertCallback) :
                base(otherRequest, convertCallback)
            {
            }

            internal TextureLoadRequest(Texture2D asset) : base(asset)
            {
            }

            /// <summary>
            /// An abandoned asset is destroyed only if nothing has registered a reference to it.
            /// </summary>
            protected override void UnloadAbortedAsset(Object asset)
            {
                UnloadTextureWithoutReferences(asset as Texture2D);
            }
        }

        static Texture2D FindLoadedTexture(IAssetLink assetLink)
        {
            Texture2D loadedTexture;

            if (loadedTextures.TryGetValue(assetLink.AssetPath, out loadedTexture))
            {
                return loadedTexture;
            }

            return null;
        }

        /// <summary>
        /// A cached texture is wrapped in a new request built from it. A pending request is
        /// returned as is, so callers share it.
        /// </summary>
        static TextureLoadRequest FindLoadRequest(IAssetLink assetLink)
        {
            var loadedTexture = FindLoadedTexture(assetLink);

            if (loadedTexture != null)
            {
                return new TextureLoadRequest(loadedTexture);
            }

            TextureLoadRequest loadRequest;

            if (loadingTextures.TryGetValue(assetLink.AssetPath, out loadRequest))
            {
                return loadRequest;
            }

            return null;
        }

        /// <summary>
        /// Defaults are ARGB32 and Clamp. If HasAlpha is clear and WrapRepeat is set, the result is
        /// RGB24 with Repeat. LoadImage replaces the 2x2 placeholder size, and it marks the texture
        /// non-readable when CanRead is absent. If decoding fails, the texture is destroyed and
        /// null is returned without caching anything.
        /// </summary>
        static Texture2D ConvertTexture(IAssetLink assetLink, TextAsset dataAsset)
        {
            var compressedTexture = new CompressedTexture(dataAsset.bytes);
            var textureFlags = compressedTexture.Flags;
            var textureData = compressedTexture.TextureData;
            var textureFormat = TextureFormat.ARGB32;
            var textureWrapMode = TextureWrapMode.Clamp;

            if ((textureFlags & CompressedTexture.TextureFlags.HasAlpha) == 0)
            {
                textureFormat = TextureFormat.RGB24;
            }

            if ((textureFlags & CompressedTexture.TextureFlags.WrapRepeat) != 0)
            {
                textureWrapMode = TextureWrapMode.Repeat;
            }

            bool makeTextureReadOnly = (textureFlags & CompressedTexture.TextureFlags.CanRead) == 0;
            bool useMipmaps = (textureFlags & CompressedTexture.TextureFlags.UseMipmaps) != 0;

            var loadedTexture = new Texture2D(2, 2, textureFormat, useMipmaps, false)
            {
                filterMode = FilterMode.Bilinear,
                wrapMode = textureWrapMode
            };

            if (!loadedTexture.LoadImage(textureData, makeTextureReadOnly))
            {
                Object.Destroy(loadedTexture);
                return null;
            }

            loadedTexture.name = dataAsset.name;
            // Overwrites any earlier entry for the same path.
            loadedTextures[assetLink.AssetPath] = loadedTexture;
            return loadedTexture;
        }

        // The request callback cannot return a Texture2D, it should instead return a
        // TextAsset that is then converted when the request is polled to load it into a Texture2D.
        static TextureLoadRequest ConvertTexture(IAssetLink assetLink, AssetLoadRequest<TextAsset> loadRequest)
        {
            // The pending entry is removed before converting, so that later lookups find the
            // finished texture in the cache instead. Input that is not a TextAsset returns null
            // and caches nothing.
            AssetLoadConvertDelegate convertCallback = asset =>
            {
                loadingTextures.Remove(assetLink.AssetPath);

                var textAsset = asset as TextAsset;

                if (textAsset != null)
                {
                    return ConvertTexture(assetLink, textAsset);
                }

                return null;
            };

            var textureLoadRequest = new TextureLoadRequest(loadRequest, convertCallback);

            // Registered before returning so that another LoadTextureAsync for the same path gets
            // this same request.
            loadingTextures[assetLink.AssetPath] = textureLoadRequest;
            return textureLoadRequest;
        }

        /// <summary>
        /// Only the finished-texture cache is checked. A pending asynchronous request for the same
        /// path is not consulted, so this loads and converts the data a second time.
        /// </summary>
        internal static Texture2D LoadTexture(IAssetLink assetLink)
        {
            var loadedTexture = FindLoadedTexture(assetLink);

            if (loadedTexture != null)
            {
                return loadedTexture;
            }

            var dataAsset = AssetLoader.LoadAsset<TextAsset>(assetLink);

            if (dataAsset != null)
            {
                return ConvertTexture(assetLink, dataAsset);
            }

            return null;
        }

        internal static TextureLoadRequest LoadTextureAsync(IAssetLink assetLink)
        {
            // Check if we're already loading or have loaded the texture.
            var textureLoadRequest = FindLoadRequest(assetLink);

            if (textureLoadRequest != null)
            {
                return textureLoadRequest;
            }

            // Start loading data asset asynchronously.
            var dataLoadRequest = AssetLoader.LoadAssetAsync<TextAsset>(assetLink);

            // Convert request to one that is ready when the texture has either been loaded or converted.
            if (dataLoadRequest != null)
            {
                return ConvertTexture(assetLink, dataLoadRequest);
            }

            return null;
        }

        /// <summary>
        /// Each call adds one reference, and the counter is created on the first call for an
        /// instance. Every call must be matched by one UnloadTexture call.
        /// </summary>
        internal static void RegisterReferencedTexture(Texture2D texture)
        {
            ReferencedTexture referencedTexture;

            var instanceId = texture.GetInstanceID();

            if (!referencedTextures.TryGetValue(instanceId, out referencedTexture))
            {
                referencedTexture = new ReferencedTexture();
                referencedTextures.Add(instanceId, referencedTexture);
            }

            referencedTexture.AddReference();
        }

        /// <summary>
        /// Null input is ignored. Releasing the last reference searches the cache linearly for the
        /// texture's path, then destroys the texture even if no path was found.
        /// </summary>
        internal static void UnloadTexture(Texture2D texture)
        {
            if (texture == null)
            {
                return;
            }

            ReferencedTexture referencedTexture;

            var instanceId = texture.GetInstanceID();

            if (referencedTextures.TryGetValue(instanceId, out referencedTexture))
            {
                if (referencedTexture.ReleaseReference() <= 0)
                {
                    referencedTextures.Remove(instanceId);

                    // We need to find our keyed path and unregister the texture from our loaded textures dictionary.
                    string assetPath = null;

                    foreach (var unloadedTexture in loadedTextures)
                    {
                        if (unloadedTexture.Value == texture)
                        {
                            assetPath = unloadedTexture.Key;
                            break;
                        }
                    }

                    if (assetPath != null)
                    {
                        loadedTextures.Remove(assetPath);
                    }

                    Object.Destroy(texture);
                }
            }
            else
            {
                // An unregistered texture is logged but not destroyed here.
                Debug.LogErrorFormat(texture, "Attempted to unload a texture that was not referenced in the first place: {0}",
                    texture.name);
            }
        }

        /// <summary>
        /// Returns true only when it destroyed the texture. Registered textures are left to
        /// UnloadTexture.
        /// </summary>
        internal static bool UnloadTextureWithoutReferences(Texture2D texture)
        {
            if (texture == null)
            {
                return false;
            }

            var instanceId = texture.GetInstanceID();

            if (!referencedTextures.ContainsKey(instanceId))
            {
                Object.Destroy(texture);
                return true;
            }

            return false;
        }
    }
}
