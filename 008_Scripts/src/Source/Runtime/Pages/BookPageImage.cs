/*
 * Shows a texture on a page and acts as an IPageObject, so a BookPage can load, unload and preview
 * it. It also implements ICanvasRaycastFilter, which lets clicks be filtered by the texture's
 * alpha. Loading resolves the TextureAssetLink either directly or through an async request and
 * puts the result in the RawImage. Any failure is logged and leaves the image unchanged. Unloading
 * clears the RawImage and then releases the link. The raycast filter maps the screen point into
 * the rectangle, then into the RawImage's uvRect, and compares that pixel's alpha with the
 * threshold.
 */
using System.Collections;
using WelveTro.Assets;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace WelveTro.Pages
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform), typeof(RawImage))]
    [AddComponentMenu("SolvoVex/WelveTro/Book Page Image")]
    public sealed class BookPageImage : MonoBehaviour, IPageObject, ICanvasRaycastFilter
    {
        private RectTransform rectTransform;
        private RawImage image;

        [Tooltip("The texture to use for this page image.")]
        [SerializeField]
        private TextureAssetLink texture;
        [Tooltip("The minimum threshold for alpha hit tests on this image.")]
        [SerializeField]
        [Range(0.0f, 1.0f)]
        private float alphaHitTestThreshold = 0.0f;

        #region Properties

        public TextureAssetLink Texture { get { return texture; } set { texture = value; } }
        /// <summary>
        /// Values set through the property are clamped to the range 0 to 1, matching the
        /// inspector's Range limits.
        /// </summary>
        public float AlphaHitTestThreshold { get { return alphaHitTestThreshold; } set { alphaHitTestThreshold = Mathf.Clamp01(value); } }

        #endregion

        private void Awake()
        {
            rectTransform = transform as RectTransform;
            image = GetComponent<RawImage>();
        }

        private void OnDestroy()
        {
            UnloadImage();
        }

        private void UnloadImage()
        {
            // The displayed texture is cleared before the link is unloaded, so the image is not
            // left pointing at a texture that has been released.
            image.texture = null;
            if (texture != null)
                texture.Unload();
        }

        void IPageObject.Load()
        {
            if (texture == null)
            {
                Debug.LogErrorFormat(this, "Failed to load book page image because it was not set!");
                return;
            }
            Texture2D loadedTexture = texture.Load();
            if (loadedTexture == null)
            {
                Debug.LogErrorFormat(this, "Failed to load book page image: {0}", texture.AssetPath);
                return;
            }
            // Awake runs only once the GameObject is active, and BookPage also collects inactive
            // children, so the cached image may still be null here.
            if (image == null)
                image = GetComponent<RawImage>();
            image.texture = loadedTexture;
        }

        IEnumerator IPageObject.LoadAsync(bool loadConcurrently)
        {
            if (texture == null)
            {
                Debug.LogErrorFormat(this, "Failed to load book page image because it was not set!");
                yield break;
            }
            var loadRequest = texture.LoadAsync();
            if (loadRequest == null)
            {
                Debug.LogErrorFormat(this, "Failed to load book page image: {0}", texture.AssetPath);
                yield break;
            }
            // Yields only while the request is still pending. A request that has already finished
            // is used straight away.
            if (!loadRequest.IsDone)
                yield return loadRequest;
            // An aborted request leaves the image unchanged and logs nothing.
            if (loadRequest.IsAborted)
                yield break;
            Texture2D loadedTexture = loadRequest.Asset;
            if (loadedTexture == null)
            {
                Debug.LogErrorFormat(this, "Failed to load book page image: {0}", texture.AssetPath);
                yield break;
            }
            if (image == null)
                image = GetComponent<RawImage>();
            image.texture = loadedTexture;
        }

        void IPageObject.Unload()
        {
            UnloadImage();
        }

        void IPageObject.EnableEditorPreview()
        {
            GetComponent<RawImage>().texture = texture.LoadForEditor();
        }

        void IPageObject.DisableEditorPreview()
        {
            GetComponent<RawImage>().texture = null;
        }

        void IPageObject.PrepareForBuild()
        {
            GetComponent<RawImage>().texture = null;
        }

        bool ICanvasRaycastFilter.IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            Vector2 localPoint;
            // This returns false only when the screen point cannot be projected onto the
            // rectangle's plane. Points outside the rectangle are still mapped.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, eventCamera, out localPoint))
                return false;
            // A threshold of 0 turns the alpha test off, so every point that can be mapped counts
            // as a hit.
            if (alphaHitTestThreshold <= 0.0f)
                return true;
            else if (alphaHitTestThreshold > 1.0f)
                return false;
            Canvas canvas = image.canvas;
            Rect rect = rectTransform.rect;
            if (canvas != null && canvas.pixelPerfect)
                rect = RectTransformUtility.PixelAdjustRect(rectTransform, canvas);
            // localPoint is measured from the pivot. Adding pivot times size moves the origin to
            // the bottom-left corner. For example, with width 200, pivot 0.5 and local x of -50,
            // the result is 50, which normalizes to 0.25.
            localPoint.x += rectTransform.pivot.x * rect.width;
            localPoint.y += rectTransform.pivot.y * rect.height;
            Vector2 normalized = new Vector2(localPoint.x / rect.width, localPoint.y / rect.height);
            // The hit test itself
            bool result;
            // If there is no texture, or it is not a Texture2D, the hit is always accepted.
            Texture2D texture = image.texture as Texture2D;
            if (texture != null)
            {
                var texWidth = texture.width;
                var texHeight = texture.height;
                Rect uv = image.uvRect;
                // The normalized point is mapped into the uvRect. With a uvRect running from 0.5
                // to 1 in x, 0.25 becomes 0.625, which on a texture 256 wide rounds to pixel 160.
                normalized.x = Mathf.Lerp(uv.xMin, uv.xMax, normalized.x);
                normalized.y = Mathf.Lerp(uv.yMin, uv.yMax, normalized.y);
                int x = Mathf.RoundToInt(normalized.x * texWidth);
                int y = Mathf.RoundToInt(normalized.y * texHeight);
                // Points that fall outside the texture's pixel bounds are rejected.
                if (x >= 0 && x < texWidth && y >= 0 && y < texHeight)
                {
                    try
                    {
                        result = texture.GetPixel(Mathf.RoundToInt(normalized.x * texWidth), Mathf.RoundToInt(normalized.y * texHeight)).a >= alphaHitTestThreshold;
                    }
                    catch (UnityException exception)
                    {
                        // GetPixel throws on a texture that is not readable. In that case the
                        // error is logged and the hit is accepted.
                        Debug.LogErrorFormat(this, "Using an alpha hit test threshold greater than 0 on BookPageImage whose texture cannot be read.\nError: {0}", exception.Message);
                        result = true;
                    }
                }
                else
                    return false;
            }
            else
                return true;
            return result;
        }
    }
}
