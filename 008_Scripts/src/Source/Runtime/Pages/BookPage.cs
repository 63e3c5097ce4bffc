/*
 * Loads and unloads a book page as one unit: a background texture shown in the page's RawImage,
 * plus every child component that implements IPageObject. Awake caches the RectTransform and
 * RawImage and gathers the page objects once, so LoadPage, LoadPageAsync and UnloadPage all work
 * on that fixed list. The isLoading and isLoaded flags guard against loading twice. UnloadPage
 * clears both flags, and a running LoadPageAsync checks isLoading between steps so it can stop
 * part way. The editor preview and build preparation methods do not use that list; they search the
 * children again on each call and set or clear textures directly.
 */
using System.Collections;
using WelveTro.Animation;
using WelveTro.Assets;
using WelveTro.UI;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace WelveTro.Pages
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RawImage))]
    [AddComponentMenu("SolvoVex/WelveTro/Book Page")]
    public sealed class BookPage : MonoBehaviour
    {
        private RectTransform rectTransform;
        private RawImage backgroundImage;
        /// <summary>
        /// True only while a load is running. When UnloadPage sets it back to false, a
        /// LoadPageAsync that is still running sees this and stops.
        /// </summary>
        private bool isLoading;
        private bool isLoaded;

        [Tooltip("The main page texture.")]
        [SerializeField]
        private TextureAssetLink pageTexture = null;
        [Tooltip("The texts appearing on the page, in order.")]
        [SerializeField]
        private BookPageText[] pageTexts;

        /// <summary>
        /// Built once in Awake. Page objects added to the hierarchy after that are not loaded or
        /// unloaded.
        /// </summary>
        private IPageObject[] pageObjects;

        #region Properties

        public RectTransform RectTransform { get { return rectTransform; } }
        public bool IsLoading { get { return isLoading; } }
        public bool IsLoaded { get { return isLoaded; } }
        public bool IsLoadingOrLoaded { get { return isLoading || isLoaded; } }

        public TextureAssetLink PageTexture { get { return pageTexture; } set { pageTexture = value; } }
        /// <summary>
        /// A null value becomes an empty array, so callers can loop over the result without a null
        /// check.
        /// </summary>
        public BookPageText[] PageTexts { get { return pageTexts; } set { pageTexts = value ?? new BookPageText[0]; } }       

        #endregion

        private void Awake()
        {
            rectTransform = transform as RectTransform;
            backgroundImage = GetComponent<RawImage>();
            // Must run before any load or unload call, because those calls loop over pageObjects
            // without checking for null.
            CollectPageObjects();
        }

        private void OnDestroy()
        {
            UnloadPage();
        }

        private void Reset()
        {
            // Runs when the component is reset in the editor, and fills the text list from the
            // children in hierarchy order.
            pageTexts = GetComponentsInChildren<BookPageText>();
        }

        private void CollectPageObjects()
        {
            var allPageObjects = new System.Collections.Generic.List<IPageObject>();
            // Passing true includes inactive children. The search also covers components on this
            // GameObject itself.
            foreach (var component in GetComponentsInChildren<MonoBehaviour>(true))
            {
                IPageObject pageObject = component as IPageObject;
                if (pageObject != null)
                    allPageObjects.Add(pageObject);
            }
            pageObjects = allPageObjects.ToArray();
        }

        internal void PreviewInEditor()
        {
            // Uses a fresh GetComponent lookup instead of the fields cached in Awake, because
            // those fields may not be set outside play mode.
            var image = GetComponent<RawImage>();
            image.texture = pageTexture.LoadForEditor();
            foreach (var component in GetComponentsInChildren<MonoBehaviour>(true))
            {
                IPageObject pageObject = component as IPageObject;
                if (pageObject != null)
                    pageObject.EnableEditorPreview();
            }
        }

        internal void StopPreviewInEditor()
        {
            var image = GetComponent<RawImage>();
            image.texture = null;
            foreach (var component in GetComponentsInChildren<MonoBehaviour>(true))
            {
                IPageObject pageObject = component as IPageObject;
                if (pageObject != null)
                    pageObject.DisableEditorPreview();
            }
        }

        internal void PrepareForBuild()
        {
            var image = GetComponent<RawImage>();
            image.texture = null;
            foreach (var component in GetComponentsInChildren<MonoBehaviour>(true))
            {
                IPageObject pageObject = component as IPageObject;
                if (pageObject != null)
                    pageObject.PrepareForBuild();
            }
        }

        /// <summary>
        /// Loads synchronously. A missing or failed background is only logged, so the page is still
        /// marked loaded and its page objects still load.
        /// </summary>
        public void LoadPage()
        {
            if (isLoading || isLoaded)
                return;
            isLoading = true;
            if (pageTexture != null)
            {
                var texture = pageTexture.Load();
                if (texture == null)
                    Debug.LogErrorFormat(this, "Failed to load book page background: {0}", pageTexture.AssetPath);
                backgroundImage.texture = texture;
            }
            else
                Debug.LogErrorFormat(this, "Failed to load book page background because none was set!");
            for (int i = 0; i < pageObjects.Length; i++)
                pageObjects[i].Load();
            isLoading = false;
            isLoaded = true;
        }

        /// <summary>
        /// If another call is already loading, this call waits until isLoading turns false and then
        /// ends. That happens either when the other load finishes or when an unload cancels it.
        /// </summary>
        public IEnumerator LoadPageAsync(bool loadConcurrently)
        {
            if (isLoaded)
                yield break;
            if (isLoading)
            {
                while (isLoading) { yield return null; }
                yield break;
            }
            isLoading = true;
            if (pageTexture != null)
            {
                var backgroundLoadRequest = pageTexture.LoadAsync();
                if (backgroundLoadRequest != null)
                {
                    if (!backgroundLoadRequest.IsDone)
                        yield return backgroundLoadRequest;
                    if (backgroundLoadRequest.IsAborted)
                        yield break;
                    var texture = backgroundLoadRequest.Asset;
                    if (texture == null)
                        Debug.LogErrorFormat(this, "Failed to load book page background: {0}", pageTexture.AssetPath);
                    backgroundImage.texture = texture;
                    // UnloadPage ran while the request was pending and cleared isLoading, so the
                    // texture that just arrived is released again.
                    if (!isLoading)
                    {
                        pageTexture.Unload();
                        yield break;
                    }
                }
                else
                {
                    Debug.LogErrorFormat(this, "Failed to load book page background: {0}", pageTexture.AssetPath);
                    backgroundImage.texture = null;
                }
            }
            else
                Debug.LogErrorFormat(this, "Failed to load book page background because none was set!");
            // When loading concurrently, every page object's coroutine is started on this
            // component and then each one is awaited in turn. Otherwise each page object is
            // awaited before the next one starts.
            Coroutine[] loadCoroutines = loadConcurrently ? new Coroutine[pageObjects.Length] : null;
            for (int i = 0; i < pageObjects.Length; i++)
            {
                // Checked before each page object so that an unload in the middle stops any
                // further loads from starting.
                if (!isLoading)
                    yield break;
                var coroutine = pageObjects[i].LoadAsync(loadConcurrently);
                if (loadConcurrently)
                    loadCoroutines[i] = StartCoroutine(coroutine);
                else
                    yield return coroutine;
            }
            if (loadConcurrently)
            {
                for (int i = 0; i < loadCoroutines.Length; i++)
                    yield return loadCoroutines[i];
            }
            isLoading = false;
            isLoaded = true;
        }

        /// <summary>
        /// Does nothing if the page was never loaded. The flags are cleared first so that a
        /// LoadPageAsync still in progress notices and stops.
        /// </summary>
        public void UnloadPage()
        {
            if (!isLoading && !isLoaded)
                return;
            isLoading = false;
            isLoaded = false;
            backgroundImage.texture = null;
            if (pageTexture != null)
                pageTexture.Unload();
            for (int i = 0; i < pageObjects.Length; i++)
                pageObjects[i].Unload();
        }

        public void StopAllAnimations()
        {
            // Without includeInactive, animations and disablers on inactive children are not
            // reset.
            foreach (var animation in GetComponentsInChildren<AnimationBase>())
                animation.StopAndReset();
            foreach (var disabler in GetComponentsInChildren<ButtonDisabler>())
                disabler.ResetButton();
        }
    }
}
