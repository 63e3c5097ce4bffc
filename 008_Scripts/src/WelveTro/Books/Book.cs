/*
 * Shows a paged book whose pages are created from a BookAsset and kept loaded only around the
 * current index. Pages are drawn into two off-screen textures, current and transition, which a
 * BookAnimator on the same object reads. Navigation stops the current page, changes the index,
 * moves pages into the renderers, loads the neighbours and then starts narration if the current
 * page is loaded. Drag callbacks put the neighbouring page into the transition renderer and pass
 * points to the animator, and Update removes that page once animation stops. When the narrator is
 * idle, Update also plays a fake right-page drag as a turn hint. Load or LoadAsync has to run
 * before navigation, hints or drags, since those index pages directly.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using WelveTro.Assets;
using WelveTro.Narration;
using WelveTro.Pages;

namespace WelveTro.Books
{
    /// <summary>
    /// Only Narrator is required here; BookAnimator is merely looked up in Awake and may be absent.
    /// </summary>
    [RequireComponent(typeof(RectTransform), typeof(Narrator))]
    public sealed class Book : MonoBehaviour
    {
        /// <summary>
        /// The canvas scale factor is the chosen texture width divided by this width, so a
        /// 1920-wide texture gives 0.9375.
        /// </summary>
        private const int ReferenceWidth = 2048;
        private const int ReferenceHeight = 1152;
        /// <summary>
        /// The hint drag starts at this fraction of the book's scaled width, which is near its
        /// right edge.
        /// </summary>
        private const float TurnPageHintScreenX = 0.835f;
        private const float TurnPageHintScreenY = 0.5f;
        private static Vector3[] worldCornerArray = new Vector3[4];

        private RectTransform rectTransform;
        private BookAnimator animator;
        private Narrator narrator;

        [Tooltip("The intervals between page turn hinting.")]
        [SerializeField]
        private float hintPageTurnInterval = 6.0f;

        [Tooltip("The duration for the page turn hinting.")]
        [SerializeField]
        private float hintPageTurnDuration = 1.0f;

        [Tooltip("If page interaction is allowed while the book is being animated.")]
        [SerializeField]
        private bool allowInteractionWhileAnimating = false;

        [Tooltip("The parent for the instantiated pages.")]
        [SerializeField]
        private RectTransform pageParent;

        [Tooltip("The current page renderer.")]
        [SerializeField]
        private PageRenderer currentPageRenderer;

        [Tooltip("The transition page renderer.")]
        [SerializeField]
        private PageRenderer transitionPageRenderer;

        /// <summary>
        /// Renders one page by re-parenting its RectTransform under a camera-watched parent. The
        /// camera draws into a RenderTexture owned by this object, and the camera is on only while
        /// a page is held, so Texture is null when empty.
        /// </summary>
        [Serializable]
        private class PageRenderer
        {
            private Book book;

            [Tooltip("The camera used for rendering.")]
            [SerializeField]
            private Camera camera;

            [Tooltip("The canvas scaler used for rendering.")]
            [SerializeField]
            private CanvasScaler canvasScaler;

            [Tooltip("The parent of where to place the page under when rendering.")]
            [SerializeField]
            private RectTransform parent;

            private RenderTexture renderTexture;
            private RectTransform currentPage;

            public bool IsActive
            {
                get { return camera.enabled; }
            }

            public Texture Texture
            {
                get { return camera.enabled ? renderTexture : null; }
            }

            /// <summary>
            /// The camera starts disabled, so nothing is rendered until AddPage supplies a page.
            /// </summary>
            public void Setup(Book book, int textureWidth, int textureHeight, float scaleFactor, RenderTextureFormat format)
            {
                this.book = book;

                // If the requested format is unsupported, ARGB32 is tried, then the platform
                // default.
                if (!SystemInfo.SupportsRenderTextureFormat(format))
                {
                    if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGB32))
                    {
                        format = RenderTextureFormat.ARGB32;
                    }
                    else
                    {
                        format = RenderTextureFormat.Default;
                    }
                }

                // Shrinks the page canvas so a layout built for the 2048-wide reference fits the
                // smaller texture.
                canvasScaler.scaleFactor = scaleFactor;
                // A depth of 0 means the texture has no depth buffer.
                renderTexture = new RenderTexture(textureWidth, textureHeight, 0, format, RenderTextureReadWrite.Default);
                renderTexture.autoGenerateMips = false;
                renderTexture.useMipMap = false;
                renderTexture.wrapMode = TextureWrapMode.Clamp;
                renderTexture.filterMode = FilterMode.Bilinear;
                renderTexture.Create();
                camera.targetTexture = renderTexture;
                camera.enabled = false;
            }

            /// <summary>
            /// Frees the GPU texture; a second call finds the field null and does nothing.
            /// </summary>
            public void Destroy()
            {
                if (renderTexture != null)
                {
                    renderTexture.Release();
                    renderTexture = null;
                }
            }

            /// <summary>
            /// Passing the page already held is a no-op. Any other page first sends the previous
            /// one back to the book's pageParent. Null only clears the renderer and turns the
            /// camera off.
            /// </summary>
            public void AddPage(RectTransform pageTransform)
            {
                if (currentPage == pageTransform)
                {
                    return;
                }

                RemovePage();

                if (pageTransform != null)
                {
                    currentPage = pageTransform;
                    // The world position is kept during the re-parent, then position and scale are
                    // reset so the page sits at the parent's origin whatever its previous
                    // transform.
                    pageTransform.SetParent(parent, worldPositionStays: true);
                    pageTransform.localPosition = Vector3.zero;
                    pageTransform.localScale = Vector3.one;
                    camera.enabled = true;
                }
            }

            /// <summary>
            /// The page goes back under the book's pageParent. The camera is disabled even when no
            /// page was held, which makes Texture return null.
            /// </summary>
            public void RemovePage()
            {
                if (currentPage != null)
                {
                    currentPage.SetParent(book.pageParent, worldPositionStays: true);
                    currentPage.localPosition = Vector3.zero;
                    currentPage.localScale = Vector3.one;
                    currentPage = null;
                }

                camera.enabled = false;
            }
        }

        /// <summary>
        /// One instance per asset page, in asset order; null before Load and after Unload.
        /// </summary>
        private BookPage[] pages;
        private int currentPageIndex;
        /// <summary>
        /// True only while the animator has accepted a drag; OnPageDrag and OnEndPageDrag ignore
        /// calls otherwise.
        /// </summary>
        private bool isDragging;
        private bool isHintingPageTurn;
        /// <summary>
        /// Time spent in the current hint, compared with hintPageTurnDuration.
        /// </summary>
        private float pageTurnHintTimer;
        /// <summary>
        /// Idle time since the last hint, compared with hintPageTurnInterval.
        /// </summary>
        private float nextPageTurnHintTimer;

        /// <summary>
        /// The setter clamps the index, so 7 becomes 4 in a 5-page book. Unlike NextPage, it does
        /// not stop the current page's animations or narration.
        /// </summary>
        public int CurrentPageIndex
        {
            get { return currentPageIndex; }
            set
            {
                currentPageIndex = Mathf.Clamp(value, 0, PageCount - 1);
                UpdatePages();
            }
        }

        public int PageCount
        {
            get { return pages == null ? 0 : pages.Length; }
        }

        private void Awake()
        {
            rectTransform = transform as RectTransform;
            animator = GetComponent<BookAnimator>();
            narrator = GetComponent<Narrator>();

            SetupPageRenderers();
        }

        private void OnDestroy()
        {
            currentPageRenderer.Destroy();
            transitionPageRenderer.Destroy();
        }

        /// <summary>
        /// Once the animator stops while the transition renderer still holds a page, that page is
        /// released. The animator is then told to refetch textures, since the transition texture is
        /// now null.
        /// </summary>
        private void Update()
        {
            if (animator != null && !animator.IsAnimating && transitionPageRenderer.IsActive)
            {
                transitionPageRenderer.RemovePage();
                animator.SetTexturesDirty();
            }

            // An active hint ends after hintPageTurnDuration and is aborted through OnEndPageDrag.
            // Otherwise idle time builds only while nothing is read or dragged, and any reading or
            // dragging resets it. With the 6 s default, a hint appears 6 s after narration ends.
            if (isHintingPageTurn)
            {
                pageTurnHintTimer += Time.deltaTime;

                if (pageTurnHintTimer >= hintPageTurnDuration)
                {
                    StopTurnPageHint(abort: true);
                }
            }
            else if (!narrator.IsReading && !isDragging)
            {
                nextPageTurnHintTimer += Time.deltaTime;

                if (nextPageTurnHintTimer >= hintPageTurnInterval)
                {
                    nextPageTurnHintTimer = 0.0f;
                    StartTurnPageHint();
                }
            }
            else
            {
                nextPageTurnHintTimer = 0.0f;
            }
        }

        /// <summary>
        /// Both renderers get the same size, scale and format, chosen once from the screen height
        /// and memory.
        /// </summary>
        private void SetupPageRenderers()
        {
            int renderTextureWidth = ReferenceWidth;
            int renderTextureHeight = ReferenceHeight;
            float canvasScaleFactor = 1.0f;

            var res = Screen.currentResolution;
            int height = res.height;

            // A positive masterTextureLimit below the height replaces the height before a tier is
            // chosen.
            if (QualitySettings.masterTextureLimit > 0 && height > QualitySettings.masterTextureLimit)
            {
                height = QualitySettings.masterTextureLimit;
            }

            // Heights above 1080 keep 2048x1152, 721 to 1080 give 1920x1080, 577 to 720 give
            // 1280x720, and anything lower gives 1024x576.
            if (height > 1080)
            {
                renderTextureWidth = ReferenceWidth;
                renderTextureHeight = ReferenceHeight;
            }
            else if (height > 720)
            {
                renderTextureWidth = 1920;
                renderTextureHeight = 1080;
            }
            else if (height > 576)
            {
                renderTextureWidth = 1280;
                renderTextureHeight = 720;
            }
            else
            {
                renderTextureWidth = 1024;
                renderTextureHeight = 576;
            }

            RenderTextureFormat textureFormat = RenderTextureFormat.ARGB32;

            // Memory is in megabytes. A non-positive graphics figure falls back to system memory,
            // and 512 MB or less selects 16-bit RGB565, which has no alpha channel.
            int gpuMemory = SystemInfo.graphicsMemorySize;

            if (gpuMemory <= 0)
            {
                gpuMemory = SystemInfo.systemMemorySize;
            }

            if (gpuMemory <= 512)
            {
                textureFormat = RenderTextureFormat.RGB565;
            }

            // For example, a 1280-wide texture gives 1280 / 2048 = 0.625.
            canvasScaleFactor = renderTextureWidth / (float)ReferenceWidth;

            currentPageRenderer.Setup(this, renderTextureWidth, renderTextureHeight, canvasScaleFactor, textureFormat);
            transitionPageRenderer.Setup(this, renderTextureWidth, renderTextureHeight, canvasScaleFactor, textureFormat);
        }

        /// <summary>
        /// Synchronous refresh. Pages outside the window are unloaded first, the transition
        /// renderer is cleared, and the current page is shown. Then the current page and both
        /// neighbours are loaded and narration is started.
        /// </summary>
        private void UpdatePages()
        {
            if (pages == null || pages.Length == 0)
            {
                return;
            }

            UnloadPagesNotNeeded();

            var currentPage = pages[currentPageIndex];
            var nextPage = (currentPageIndex < (pages.Length - 1)) ? pages[currentPageIndex + 1] : null;
            var previousPage = (currentPageIndex > 0) ? pages[currentPageIndex - 1] : null;

            transitionPageRenderer.RemovePage();
            currentPageRenderer.AddPage(currentPage.RectTransform);
            animator.SetTexturesDirty();

            // The IsLoadingOrLoaded check avoids restarting a load that is already running.
            if (!currentPage.IsLoadingOrLoaded)
            {
                currentPage.LoadPage();
            }

            if (nextPage != null && !nextPage.IsLoadingOrLoaded)
            {
                nextPage.LoadPage();
            }

            if (previousPage != null && !previousPage.IsLoadingOrLoaded)
            {
                previousPage.LoadPage();
            }

            StartNarration();
        }

        /// <summary>
        /// Coroutine form of UpdatePages. All needed loads start before any is awaited, so they
        /// overlap. A page that was already loading is not awaited, so StartNarration reads only if
        /// the current page IsLoaded by then.
        /// </summary>
        private IEnumerator UpdatePagesAsync()
        {
            if (pages == null || pages.Length == 0)
            {
                yield break;
            }

            UnloadPagesNotNeeded();

            var currentPage = pages[currentPageIndex];
            var nextPage = (currentPageIndex < (pages.Length - 1)) ? pages[currentPageIndex + 1] : null;
            var previousPage = (currentPageIndex > 0) ? pages[currentPageIndex - 1] : null;

            transitionPageRenderer.RemovePage();
            currentPageRenderer.AddPage(currentPage.RectTransform);
            animator.SetTexturesDirty();

            Coroutine currentPageCoroutine = null;
            Coroutine nextPageCoroutine = null;
            Coroutine previousPageCoroutine = null;

            if (!currentPage.IsLoadingOrLoaded)
            {
                currentPageCoroutine = StartCoroutine(currentPage.LoadPageAsync(true));
            }

            if (nextPage != null && !nextPage.IsLoadingOrLoaded)
            {
                nextPageCoroutine = StartCoroutine(nextPage.LoadPageAsync(true));
            }

            if (previousPage != null && !previousPage.IsLoadingOrLoaded)
            {
                previousPageCoroutine = StartCoroutine(previousPage.LoadPageAsync(true));
            }

            // Yielding a Coroutine waits for it to finish. Waiting in turn does not serialise the
            // loads, because all three are already running.
            if (currentPageCoroutine != null)
            {
                yield return currentPageCoroutine;
            }

            if (nextPageCoroutine != null)
            {
                yield return nextPageCoroutine;
            }

            if (previousPageCoroutine != null)
            {
                yield return previousPageCoroutine;
            }

            StartNarration();
        }

        /// <summary>
        /// Keeps at most the pages at index-1, index and index+1 loaded. For index 4 of 10, pages 0
        /// to 2 and 5 to 9 are unloaded; for index 0, only pages 2 and up are unloaded.
        /// </summary>
        private void UnloadPagesNotNeeded()
        {
            for (int i = 0; i < (currentPageIndex - 1); i++)
            {
                var page = pages[i];

                if (page.IsLoadingOrLoaded)
                {
                    page.UnloadPage();
                }
            }

            for (int i = (currentPageIndex + 2); i < pages.Length; i++)
            {
                var page = pages[i];

                if (page.IsLoadingOrLoaded)
                {
                    page.UnloadPage();
                }
            }
        }

        /// <summary>
        /// Bounds are checked because RepeatNarration can reach this with no pages. Narration
        /// starts only for a fully loaded page.
        /// </summary>
        private void StartNarration()
        {
            if (pages == null || currentPageIndex < 0 || currentPageIndex >= pages.Length)
            {
                return;
            }

            var currentPage = pages[currentPageIndex];

            if (currentPage.IsLoaded)
            {
                narrator.ReadPage(currentPage);
            }
        }

        /// <summary>
        /// No hint is given during a drag or on the last page, where there is nothing to turn to.
        /// </summary>
        private void StartTurnPageHint()
        {
            if (isDragging)
            {
                return;
            }

            if (currentPageIndex >= (pages.Length - 1))
            {
                return;
            }

            // The point is the book's size times its lossy scale, scaled by the hint fractions; a
            // 1000x600 book gives (835, 300).
            var cornerPosition = Vector2.Scale(rectTransform.rect.size, rectTransform.lossyScale);
            float cornerX = cornerPosition.x * TurnPageHintScreenX;
            float cornerY = cornerPosition.y * 0.5f;
            var point = new Vector2(cornerX, cornerY);

            // isHintingPageTurn is still false here, so this takes the normal drag path; the flag
            // is set only afterwards.
            OnBeginRightPageDrag(point, hint: true);

            isHintingPageTurn = true;
            nextPageTurnHintTimer = 0.0f;
            pageTurnHintTimer = 0.0f;
        }

        /// <summary>
        /// Abort ends the hint's drag. Without abort, the drag keeps running so a user's right-page
        /// drag can take it over.
        /// </summary>
        private void StopTurnPageHint(bool abort)
        {
            isHintingPageTurn = false;
            nextPageTurnHintTimer = 0.0f;
            pageTurnHintTimer = 0.0f;

            if (abort)
            {
                OnEndPageDrag();
            }
        }

        /// <summary>
        /// Stops the current page and the narrator before the index changes.
        /// </summary>
        private void StopCurrentPage()
        {
            pages[currentPageIndex].StopAllAnimations();
            narrator.StopReading();
        }

        /// <summary>
        /// Earlier pages are destroyed first. New pages are placed under pageParent, and the index
        /// resets to the first page before the window is loaded.
        /// </summary>
        public void Load(BookAsset bookAsset)
        {
            if (bookAsset == null)
            {
                throw new ArgumentNullException(nameof(bookAsset));
            }

            Unload();

            int bookAssetPageCount = bookAsset.PageCount;
            pages = new BookPage[bookAssetPageCount];

            for (int i = 0; i < bookAssetPageCount; i++)
            {
                var page = Instantiate<BookPage>(bookAsset.GetPage(i), pageParent);
                pages[i] = page;
            }

            currentPageIndex = 0;
            UpdatePages();
        }

        /// <summary>
        /// The null check runs only when the enumerator is first advanced, as with any iterator
        /// method. One page is instantiated per frame.
        /// </summary>
        public IEnumerator LoadAsync(BookAsset bookAsset)
        {
            if (bookAsset == null)
            {
                throw new ArgumentNullException("bookAsset");
            }

            Unload();

            int bookAssetPageCount = bookAsset.PageCount;
            pages = new BookPage[bookAssetPageCount];

            for (int i = 0; i < bookAssetPageCount; i++)
            {
                var page = Instantiate<BookPage>(bookAsset.GetPage(i), pageParent);
                pages[i] = page;

                yield return null;
            }

            currentPageIndex = 0;
            // When run by StartCoroutine, this waits for UpdatePagesAsync, and its awaited loads,
            // to finish.
            yield return UpdatePagesAsync();
        }

        /// <summary>
        /// Every page gets UnloadPage whatever its load state, then its GameObject is destroyed.
        /// </summary>
        public void Unload()
        {
            if (pages == null)
            {
                return;
            }

            for (int i = 0; i < pages.Length; i++)
            {
                var page = pages[i];
                page.UnloadPage();
                Destroy(page.gameObject);
            }

            pages = null;
        }

        /// <summary>
        /// On the last page the index stays put, but the page is still refreshed and its narration
        /// restarts. With async true the refresh runs as a coroutine on this component, and the
        /// call returns at once.
        /// </summary>
        public void NextPage(bool async)
        {
            StopCurrentPage();

            ++currentPageIndex;

            if (currentPageIndex >= PageCount)
            {
                currentPageIndex = PageCount - 1;
            }

            if (async)
            {
                StartCoroutine(UpdatePagesAsync());
            }
            else
            {
                UpdatePages();
            }
        }

        /// <summary>
        /// Mirrors NextPage; on the first page the index stays at 0 and the page is refreshed.
        /// </summary>
        public void PreviousPage(bool async)
        {
            StopCurrentPage();

            --currentPageIndex;

            if (currentPageIndex < 0)
            {
                currentPageIndex = 0;
            }

            if (async)
            {
                StartCoroutine(UpdatePagesAsync());
            }
            else
            {
                UpdatePages();
            }
        }

        /// <summary>
        /// Restarts narration of the current page without changing the index.
        /// </summary>
        public void RepeatNarration()
        {
            StopCurrentPage();
            StartNarration();
        }

        /// <summary>
        /// Null while the current renderer holds no page.
        /// </summary>
        public Texture GetCurrentTexture()
        {
            return currentPageRenderer.Texture;
        }

        public Texture GetTransitionTexture()
        {
            return transitionPageRenderer.Texture;
        }

        /// <summary>
        /// A touch during a hint only cancels it and starts no drag. A drag starts only when the
        /// animator is idle or allowInteractionWhileAnimating is set. There must be a previous
        /// page, and the animator must accept it. Only then does that page go into the transition
        /// renderer.
        /// </summary>
        internal void OnBeginLeftPageDrag(Vector2 point)
        {
            if (isHintingPageTurn)
            {
                StopTurnPageHint(abort: true);
                return;
            }

            if (animator != null && (!animator.IsAnimating || allowInteractionWhileAnimating))
            {
                if (currentPageIndex > 0 && animator.DragLeftPage())
                {
                    isDragging = true;

                    var transitionPage = pages[currentPageIndex - 1];
                    transitionPageRenderer.AddPage(transitionPage.RectTransform);
                    animator.SetTexturesDirty();
                    animator.UpdateDragging(point);
                }
            }
        }

        /// <summary>
        /// During a hint, the user's touch takes over the hint's drag: the timers are cleared
        /// without ending the drag, and the point is forwarded.
        /// </summary>
        internal void OnBeginRightPageDrag(Vector2 point, bool hint)
        {
            if (isHintingPageTurn)
            {
                StopTurnPageHint(abort: false);
                OnPageDrag(point);
                return;
            }

            if (animator != null && (!animator.IsAnimating || allowInteractionWhileAnimating))
            {
                // The page after the current one goes into the transition renderer only if the
                // animator accepts the drag.
                if (currentPageIndex < (pages.Length - 1) && animator.DragRightPage(hint))
                {
                    isDragging = true;

                    var transitionPage = pages[currentPageIndex + 1];
                    transitionPageRenderer.AddPage(transitionPage.RectTransform);
                    animator.SetTexturesDirty();
                    animator.UpdateDragging(point);
                }
            }
        }

        /// <summary>
        /// Only clears the flag and tells the animator. Update releases the transition page after
        /// the animator reports it is no longer animating.
        /// </summary>
        internal void OnEndPageDrag()
        {
            if (!isDragging)
            {
                return;
            }

            isDragging = false;

            if (animator != null)
            {
                animator.StopDragging();
            }
        }

        /// <summary>
        /// Points arriving without an accepted drag are ignored.
        /// </summary>
        internal void OnPageDrag(Vector2 point)
        {
            if (!isDragging)
            {
                return;
            }

            if (animator != null)
            {
                animator.UpdateDragging(point);
            }
        }
    }
}
