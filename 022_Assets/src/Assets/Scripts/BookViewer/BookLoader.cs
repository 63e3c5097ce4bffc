/*
 * Runs a paged book viewer: it loads a BookAsset, then keeps a sliding window of previous, current
 * and next pages in a pool of BookPageController objects while the reader moves through the book.
 * LoadBook picks one of three load strategies from PageLoadType and stores its coroutines in
 * delegate fields. NextPage, PreviousPage and the thumbnail jumps later start those coroutines.
 * They share currentPageIndex and the three controller references, and a controller is reused
 * through its Available flag. LoadBook must run first, since cachedBook and the strategy delegates
 * are only set there. OID scans arrive through IContentEventHandler once LoadBook has registered
 * this object with ContentApplication.
 */
using LibraryContent;
using UnityEngine;

namespace Acronym
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine.EventSystems;
    using UnityEngine.Events;
    using UnityEngine.SceneManagement;

    public class BookLoader : MonoBehaviour, IContentEventHandler
    {
        public delegate void PageNumberChangeDelegate(int pageNumber);
        /// <summary>
        /// Raised by ReportPageJump with the new index. Only the thumbnail jump methods call it, so
        /// ordinary page turns do not raise it.
        /// </summary>
        public event PageNumberChangeDelegate OnPageJump;

        public delegate void RecordModeLockedDelegate(bool locked);
        /// <summary>
        /// Raised by the RecordModeLocked setter with the value just assigned.
        /// </summary>
        public event RecordModeLockedDelegate OnRecordModeLocked;

        /// <summary>
        /// Pool of page holders. Each loaded page takes the first controller whose Available flag
        /// is true and clears that flag. The flag is set again after DestroyPage releases the page.
        /// </summary>
        public List<BookPageController> controllers;
        public bool useResourcesInsteadOfAssetBundles = false;

        public bool overrideLoadType;
        public BookPageLoadTypes overridePageLoadType;

        /// <summary>
        /// Scanned OIDs equal to these two values turn the page in OnScannedOID instead of being
        /// passed to the current page.
        /// </summary>
        public uint turnPageForwardOid;
        public uint turnPageBackwardOid;
        /// <summary>
        /// Default turn time used by NextPage(); it is also the delay the next-page coroutines wait
        /// before swapping pages.
        /// </summary>
        public const float PageTurnForwardDuration = 2.5f;
        /// <summary>
        /// Used only by the TwoPagesWithLoad backward turn, both for the animation and for the wait
        /// before depths are swapped.
        /// </summary>
        public const float PageTurnBackDuration = 3.5f;
        /// <summary>
        /// Pages are layered with SetDepth: the current page gets 3, the next page 2 and the
        /// previous page 1.
        /// </summary>
        private const float CurrentPageDepth = 3f;

        /// <summary>
        /// Passed to AdjustDragThreshold.SetThreshold in LoadBook.
        /// </summary>
        [Range(0, 1)]
        public float dragHeightPercent = .05f;

        private bool initialized = false;

        private bool recordModeLocked = false;
        private int currentPageIndex = 0;
        /// <summary>
        /// EventSystem pixel drag threshold as it was before LoadBook changed it, restored in
        /// OnDestroy. It stays 0 if LoadBook never ran.
        /// </summary>
        private int cachedDragThreshold = 0;

        private BookAsset cachedBook;

        /// <summary>
        /// Sliding window of loaded pages. Any of the three can be null near the ends of the book
        /// or during a reload.
        /// </summary>
        private BookPageController previousPage;
        private BookPageController currentPage;
        private BookPageController nextPage;


        /// <summary>
        /// Signatures for the strategy coroutines; pageToDestroy is the controller that leaves the
        /// window after a turn.
        /// </summary>
        private delegate IEnumerator LoadBookDelegate(ResourceReference reference);
        private delegate IEnumerator LoadNextPageDelegate(int index, float delay, BookPageController pageToDestroy);
        private delegate IEnumerator LoadPageDelegate(int index);
        private delegate IEnumerator LoadPreviousPageDelegate(int index, float delay, BookPageController pageToDestroy);


        /// <summary>
        /// Assigned in LoadBook from PageLoadType. Until then they are null, so the navigation
        /// methods start no coroutine.
        /// </summary>
        private LoadBookDelegate m_loadBookCoroutine;
        private LoadNextPageDelegate m_loadNextPageCoroutine;
        private LoadPreviousPageDelegate m_loadPreviousPageCoroutine;
        private LoadPageDelegate m_loadPageFromThumbnailCoroutine;

        // Getters/Setters.
        #region Getters / Setters

        public bool Initialized { get { return this.initialized; } }

        /// <summary>
        /// Reads cachedBook without a null check, so it needs a loaded book. With 5 pages, index 3
        /// gives true and index 4 gives false.
        /// </summary>
        public bool HasNextPage { get { return (this.currentPageIndex < cachedBook.PageCount - 1); } }
        public bool HasPreviousPage { get { return (this.currentPageIndex > 0); } }

        public int CurrentPageIndex { get { return this.currentPageIndex; } }

        public BookPageController PreviousController { get { return this.previousPage; } }
        public BookPageController CurrentController { get { return this.currentPage; } }
        public BookPageController NextController { get { return this.nextPage; } }

        /// <summary>
        /// Searches the current controller's children for the BookPage component, or returns null
        /// when there is no current page.
        /// </summary>
        public BookPage CurrentPage { get { return (this.currentPage != null) ? this.currentPage.GetComponentInChildren<BookPage>() : null; } }

        // Page Count
        public int PageCount { get { return ((cachedBook != null) ? cachedBook.PageCount : 0); } }

        // Book Asset
        public BookAsset BookAsset { get { return this.cachedBook; } }

        // Record Mode Lock
        public bool RecordModeLocked
        {
            get
            {
                // The lock only counts in the two recordable modes. Both read-aloud modes and any
                // other value report unlocked.
                switch (Book.Mode)
                {
                    case Book.ReadMode.ReadToMe:
                    case Book.ReadMode.ReadMyself:
                        return false;
                    case Book.ReadMode.RecordableDefault:
                    case Book.ReadMode.RecordableMixed:
                        return this.recordModeLocked;
                }

                return false;
            }
            // Stores the value and notifies listeners on every set, even when the value does not
            // change.
            set
            {
                this.recordModeLocked = value;

                if (OnRecordModeLocked != null)
                {
                    OnRecordModeLocked(value);
                }
            }
        }

        // Page load type
        public BookPageLoadTypes PageLoadType
        {
            get
            {
                // OverrideLoadType is constant false, so the application-wide ContentApplication
                // setting decides the load type.
                return (this.OverrideLoadType) ? this.overridePageLoadType : ContentApplication.BookPageLoadType;
            }
        }

        /// <summary>
        /// List.Find returns null when every controller is taken, and callers dereference the
        /// result.
        /// </summary>
        private BookPageController NextAvailablePage { get { return this.controllers.Find(c => c.Available == true); } }

        private bool UseResourcesInsteadOfAssetbundles
        {
            // Returns a constant false, so LoadBookCoroutine and LoadPageCoroutine take their
            // AssetBundle branches.
            get { return false; }
        }

        private bool OverrideLoadType
        {
            get { return false; }
        }

        #endregion
        // Unity Messages.
        #region Unity Messages

        private void Awake()
        {
            // Starts each viewer in ReadToMe mode; LoadBookCoroutine may switch it to a recordable
            // mode once the book is known.
            Book.Mode = Book.ReadMode.ReadToMe;
        }

        private void OnDestroy()
        {
            // Puts back the drag threshold that LoadBook cached, if an EventSystem still exists.
            EventSystem eventSystem = GameObject.FindObjectOfType<EventSystem>();

            if (eventSystem != null)
            {
                eventSystem.pixelDragThreshold = cachedDragThreshold;
            }
        }

        #endregion
        // Public Methods.
        #region Public Methods

        public void OnScannedOID(uint oid)
        {
            // Turn OIDs go through Book.PageTurnMethod rather than calling NextPage directly. Any
            // other OID goes to every IOidScannedListener under the current page, if there is one.
            if (oid == turnPageForwardOid)
            {
                Book.PageTurnMethod.NextPage();
            }
            else if (oid == turnPageBackwardOid)
            {
                Book.PageTurnMethod.PreviousPage();
            }
            else if (currentPage != null)
            {
                IOidScannedListener[] listeners = currentPage.GetComponentsInChildren<IOidScannedListener>();

                for (int i = 0; i < listeners.Length; ++i)
                {
                    listeners[i].OnOidScanned(oid);
                }
            }
        }

        public void OnScannedCoordinate(Vector2 coordinate)
        {
        }

        public void LoadBook(ResourceReference reference)
        {
            // Creates an EventSystem with a standalone input module when the scene has none,
            // because the drag threshold must be set on one.
            EventSystem eventSystem = UnityEngine.Object.FindObjectOfType<EventSystem>();

            if (eventSystem == null)
            {
                var eventSystemGameObject = new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
                eventSystem = eventSystemGameObject.GetComponent<EventSystem>();
            }

            // Cached before SetThreshold changes it, so OnDestroy can restore the earlier value.
            cachedDragThreshold = eventSystem.pixelDragThreshold;
            AdjustDragThreshold.SetThreshold(eventSystem, dragHeightPercent);

            ContentApplication.SetEventHandler(this);

            // Stays false until LoadBookCoroutine finishes and sets it back to true.
            ContentApplication.IsContentFinishedLoading = false;

            this.currentPageIndex = 0;
            // On a first load cachedBook is still null, so this reports page 1 of 0. On a later
            // load it uses the previously cached book's count.
            ContentApplication.ReportProgress(this.currentPageIndex + 1, this.PageCount);
            Book.UI.ReadBookPanel.ClearMagicWandPage();
            Book.UI.ReadBookPanel.DisableNavButtons(true);

            // All three strategies share LoadBookCoroutine and differ only in how they turn and
            // jump. A load type outside these cases leaves the delegates as they were.
            switch (this.PageLoadType)
            {
                case BookPageLoadTypes.TwoPages:
                    this.m_loadBookCoroutine = this.LoadBookCoroutine;
                    this.m_loadNextPageCoroutine = this.LoadNextPageCoroutine_TwoPage;
                    this.m_loadPreviousPageCoroutine = this.LoadPreviousPageCoroutine_TwoPage;
                    this.m_loadPageFromThumbnailCoroutine = this.LoadPageFromThumbnailCoroutine_TwoPage;
                    break;
                case BookPageLoadTypes.ThreePages:
                    this.m_loadBookCoroutine = this.LoadBookCoroutine;
                    this.m_loadNextPageCoroutine = this.LoadNextPageCoroutine_ThreePage;
                    this.m_loadPreviousPageCoroutine = this.LoadPreviousPageCoroutine_ThreePage;
                    this.m_loadPageFromThumbnailCoroutine = this.LoadPageFromThumbnailCoroutine_ThreePage;
                    break;
                case BookPageLoadTypes.TwoPagesWithLoad:
                    this.m_loadBookCoroutine = this.LoadBookCoroutine;
                    this.m_loadNextPageCoroutine = this.LoadNextPageCoroutine_TwoPageWithLoad;
                    this.m_loadPreviousPageCoroutine = this.LoadPreviousPageCoroutine_TwoPageWithLoad;
                    this.m_loadPageFromThumbnailCoroutine = this.LoadPageFromThumbnailCoroutine_TwoPageWithLoad;
                    break;
            }

            if (this.m_loadBookCoroutine != null)
            {
                StartCoroutine(this.m_loadBookCoroutine(reference));
            }
        }

        /// <summary>
        /// A thumbnail one ahead of the current page is handled as a normal animated NextPage. The
        /// same index does nothing. Any other index tears down the current window and reloads
        /// around the target.
        /// </summary>
        public void LoadPageFromThumbnail(int index)
        {
            // Spec says that if we click the thumbnail one above the one we are currently on, we should do the page turn instead.
            if(index == currentPageIndex + 1)
            {
                NextPage();
                return;
            }
            //if newindex is different then load new page
            if (index != currentPageIndex)
            {
                // Assumes a current page exists; reading stops at once, without a fade.
                currentPage.StopReading(0f);

                Book.Audio.StopEffects();
    
                Book.UI.LoadingPanel.SetActive(true);
                Book.UI.ReadBookPanel.ClearMagicWandPage();

                Book.UI.ReadBookPanel.DisableNavButtons(true);

                // The index is updated before ReportPageJump and ReportProgress, so listeners and
                // the progress report see the target page.
                currentPageIndex = index;

                this.ReportPageJump();

                ContentApplication.ReportProgress(this.currentPageIndex + 1, this.PageCount);

                if (this.m_loadPageFromThumbnailCoroutine != null)
                {
                    StartCoroutine(this.m_loadPageFromThumbnailCoroutine(this.currentPageIndex));
                }
            }
        }

        /// <summary>
        /// Same as the jump branch of LoadPageFromThumbnail, but with no checks: it reloads even
        /// for the current index or the one after it.
        /// </summary>
        public void LoadPageFromThumbnailNoNextPage(int index)
        {
            currentPage.StopReading(0f);

            Book.Audio.StopEffects();

            Book.UI.LoadingPanel.SetActive(true);
            Book.UI.ReadBookPanel.ClearMagicWandPage();

            Book.UI.ReadBookPanel.DisableNavButtons(true);

            currentPageIndex = index;

            this.ReportPageJump();

            ContentApplication.ReportProgress(this.currentPageIndex + 1, this.PageCount);

            if (this.m_loadPageFromThumbnailCoroutine != null)
            {
                StartCoroutine(this.m_loadPageFromThumbnailCoroutine(this.currentPageIndex));
            }
        }

        /// <summary>
        /// Releases the current and next pages, then stops every coroutine and pending Invoke on
        /// this object.
        /// </summary>
        public void Unload()
        {
            if (this.currentPage != null)
            {
                this.currentPage.DestroyPage();
            }

            if (this.nextPage != null)
            {
                this.nextPage.DestroyPage();
            }

            this.StopAllCoroutines();
            this.CancelInvoke();
        }

        /// <summary>
        /// Does nothing on the first page. The index is decremented first, so the strategy
        /// coroutine receives the target index.
        /// </summary>
        public void PreviousPage(BookPageTransition transition)
        {
            if (this.HasPreviousPage)
            {
                Book.UI.ReadBookPanel.ClearMagicWandPage();
                Book.UI.ReadBookPanel.DisableNavButtons(true);

                this.currentPageIndex--;

                ContentApplication.ReportProgress(this.currentPageIndex + 1, this.PageCount);

                if (this.m_loadPreviousPageCoroutine != null)
                {
                    switch (this.PageLoadType)
                    {
                        case BookPageLoadTypes.TwoPages:
                            // TwoPages keeps no previous page, so it reloads the window from
                            // scratch. pageToDestroy is null because that coroutine destroys
                            // current and next itself.
                            this.currentPage.StopReading(transition.StopCurrentPageDuration);
                            Book.Audio.StopEffects();

                            if(transition.ShowLoadingpanel) 
                                Book.UI.LoadingPanel.SetActive(true);
                            StartCoroutine(this.m_loadPreviousPageCoroutine(this.currentPageIndex, transition.LoadPageDelay, null));
                            break;
                        case BookPageLoadTypes.ThreePages:
                            this.currentPage.StopReading(transition.StopCurrentPageDuration);
                            Book.Audio.FadeOutEffects(transition.StopCurrentPageDuration);

                            // ThreePages already holds the previous page. It raises the current
                            // page to the top depth, plays the backward turn on previousPage, and
                            // starts the coroutine when the turn finishes. With zero duration it
                            // starts at once. nextPage is passed because it leaves the window.
                            this.currentPage.SetDepth(CurrentPageDepth);

                            if (transition.StopCurrentPageDuration > 0f)
                            {
                                this.previousPage.TurnBackward(transition.StopCurrentPageDuration, () =>
                                {
                                    StartCoroutine(this.m_loadPreviousPageCoroutine(this.currentPageIndex, transition.LoadPageDelay, this.nextPage));
                                });
                            }
                            else
                            {
                                StartCoroutine(this.m_loadPreviousPageCoroutine(this.currentPageIndex, transition.LoadPageDelay, this.nextPage));
                            }
                            break;
                        case BookPageLoadTypes.TwoPagesWithLoad:
                            // TwoPagesWithLoad stops reading at once; its coroutine loads the
                            // previous page itself and plays the turn.
                            this.currentPage.StopReading(0f);
                            Book.Audio.StopEffects();

                            StartCoroutine(this.m_loadPreviousPageCoroutine(this.currentPageIndex, transition.LoadPageDelay, this.nextPage));
                            break;
                    }
                }
            }
        }

        public void NextPage()
        {
            // Animated turn using the default 2.5 second forward duration.
            NextPage(PageTurnForwardDuration);
        }

        /// <summary>
        /// Does nothing on the last page. With turn false, the index and pages still advance but no
        /// forward animation is played.
        /// </summary>
        public void NextPage(float duration, bool turn = true)
        {
            if (this.HasNextPage)
            {
                this.currentPage.StopReading(duration);
                Book.Audio.FadeOutEffects(duration);

                Book.UI.ReadBookPanel.ClearMagicWandPage();
                Book.UI.ReadBookPanel.DisableNavButtons(false);

                this.currentPage.SetDepth(CurrentPageDepth);

                if (turn)
                {
                    this.currentPage.TurnForward(duration);
                }

                // The index is advanced before the coroutine starts, which then preloads one page
                // further. From index 1 of a five page book, the index becomes 2 and the coroutine
                // loads index 3.
                this.currentPageIndex++;

                ContentApplication.ReportProgress(this.currentPageIndex + 1, this.PageCount);

                if (currentPageIndex < this.cachedBook.PageCount)
                {
                    if (this.m_loadNextPageCoroutine != null)
                    {
                        switch (this.PageLoadType)
                        {
                            case BookPageLoadTypes.TwoPages:
                                // TwoPages and TwoPagesWithLoad destroy the page being turned away
                                // (the old current). ThreePages destroys the old previous page
                                // instead, since the old current becomes the new previous.
                                StartCoroutine(this.m_loadNextPageCoroutine(this.currentPageIndex + 1, duration, this.currentPage));
                                break;
                            case BookPageLoadTypes.ThreePages:
                                StartCoroutine(this.m_loadNextPageCoroutine(this.currentPageIndex + 1, duration, this.previousPage));
                                break;
                            case BookPageLoadTypes.TwoPagesWithLoad:
                                StartCoroutine(this.m_loadNextPageCoroutine(this.currentPageIndex + 1, duration, this.currentPage));
                                break;
                        }
                    }
                }
                else
                {
                    StartCoroutine(this.StartReadingNextPage(duration));
                }
            }
        }

        public void RestartPage()
        {
            if (this.currentPage != null)
            {
                // Asks the current page to restart its own reading.
                this.currentPage.Restart();
            }
        }

        public void Home()
        {
            // Stops pending load and turn coroutines; page objects are left as they are.
            this.StopAllCoroutines();
        }

        #endregion

        // Book Record State
        #region Book Record State

        public bool AnyRecordingExists()
        {
            // Delegates to Recording for the cached book; LoadBookCoroutine uses the same check to
            // choose between the two recordable modes.
            return Recording.AnyRecordingExists(this.cachedBook);
        }

        #endregion

        public void StopReadingCurrentPage()
        {
            // Stops sentence and effect audio immediately, then stops the current page's reading
            // with zero fade.
            Book.Audio.StopSentence();
            Book.Audio.StopEffects();

            if (this.currentPage != null)
            {
                this.currentPage.StopReading(0);
            }
        }

        /// <summary>
        /// Maps a page instance to its book index by finding which window slot holds it. With
        /// current index 4, a page held by nextPage returns 5. A page not in the window returns -1.
        /// </summary>
        public int GetPageIndexForLoadedPage(BookPage page)
        {
            if (this.previousPage != null && this.previousPage.ActivePageEquals(page))
            {
                return this.currentPageIndex - 1;
            }
            else if (this.currentPage != null && this.currentPage.ActivePageEquals(page))
            {
                return this.currentPageIndex;
            }
            else if (this.nextPage != null && this.nextPage.ActivePageEquals(page))
            {
                return this.currentPageIndex + 1;
            }

            return -1;
        }

        // Coroutines.
        #region Coroutines

        private IEnumerator StartReadingNextPage(float delay)
        {
            // Wait for turn animation to play.
            yield return new WaitForSeconds(delay);

            // Clean up previous page.
            this.currentPage.DestroyPage();
            // Marks the controller free again so NextAvailablePage can reuse it.
            this.currentPage.Available = true;

            // Update page references.
            this.currentPage = this.nextPage;
            this.currentPage.SetDepth(CurrentPageDepth);
            Book.UI.ReadBookPanel.LoadMagicWandPage();
            Book.UI.ReadBookPanel.EnableNavButtons(false, this.currentPageIndex + 1);

            // Calls the parameterless overload, which starts reading unless the mode is
            // ReadMyself.
            this.StartReadingNextPage();
        }

        /// <summary>
        /// Loads the book asset, sets the read mode, and resets every controller to free with the
        /// book background. It loads page 0 as current and page 1 as next with the TwoPage loader
        /// whatever strategy was chosen, then shows the reading UI and starts reading.
        /// </summary>
        private IEnumerator LoadBookCoroutine(ResourceReference reference)
        {
            // Load my book asset.
            if (this.UseResourcesInsteadOfAssetbundles)
            {
                Debug.Log("Loading book from resources directory.");
                ResourceRequest bookRequest = reference.LoadAsync();

                // Wait for load to complete.
                while (!bookRequest.isDone) { yield return null; }
                cachedBook = (BookAsset)bookRequest.asset;
            }
            else
            {
                Debug.Log("Loading book from AssetBundle.");
                // Polls the bundle request each frame until it completes, then casts the asset to
                // BookAsset.
                AssetBundleRequest bookRequest_AB = reference.LoadAsync_AB("bookResources", "WelveTro", "asset");

                while (!bookRequest_AB.isDone) { yield return null; }
                cachedBook = (BookAsset)bookRequest_AB.asset;
            }


            // Initialize page controllers.
            if (cachedBook != null)
            {
                // Recordable books start in RecordableMixed when a recording already exists,
                // otherwise in RecordableDefault.
                if (cachedBook.recordable)
                {
                    if (Recording.AnyRecordingExists(this.cachedBook))
                    {
                        Book.Mode = Book.ReadMode.RecordableMixed;
                    }
                    else
                    {
                        Book.Mode = Book.ReadMode.RecordableDefault;
                    }
                }

                foreach (BookPageController controller in controllers)
                {
                    controller.Available = true;
                    controller.SetBackgroundImage(cachedBook.bgSprite);
                }

                if (cachedBook.PageCount > 0)
                {
                    yield return StartCoroutine(this.LoadCurrentPageCoroutine(0));
                }

                if (cachedBook.PageCount > 1)
                {
                    // Zero delay and no page to destroy, so this call only loads page 1 into a
                    // free controller as nextPage.
                    yield return StartCoroutine(this.LoadNextPageCoroutine_TwoPage(1, 0f, null));
                }

                Book.UI.LoadingPanel.SetActive(false);
                Book.UI.ReadBookPanel.ThumbnailsPanel.Initialize(cachedBook.Thumbnails);
                Book.UI.ReadBookPanel.SetActive(true);

                Book.UI.ReadBookPanel.LoadMagicWandPage();
                Book.UI.ReadBookPanel.EnableNavButtons(true, this.currentPageIndex + 1);

                if (this.currentPage.TutorialPage)
                {
                    Book.UI.ReadBookPanel.ActivateTutorial();
                }
                else
                {
                    Book.UI.ReadBookPanel.DeactivateTutorial();
                }

                this.StartReadingNextPage();
            }
            else
            {
                Debug.LogError("Book asset is null!");
            }

            // Waits for the end of two frames before marking the viewer initialized and the
            // content loaded.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            this.initialized = true;

            ContentApplication.IsContentFinishedLoading = true;
        }

        /// <summary>
        /// Loads one page prefab, instantiates it, and puts it in the first free controller at the
        /// top depth as the new currentPage. If the asset is missing, the controller and
        /// currentPage are left unchanged.
        /// </summary>
        private IEnumerator LoadCurrentPageCoroutine(int index)
        {
            GameObject asset = null;
            yield return StartCoroutine(this.LoadPageCoroutine(index, (GameObject page) => { asset = page; }));

            if (asset != null)
            {
                GameObject page = GameObject.Instantiate(asset);
                BookPage bookPage = page.GetComponent<BookPage>();

                this.currentPage = this.NextAvailablePage;
                this.currentPage.Available = false;
                this.currentPage.SetActivePage(bookPage);
                this.currentPage.SetDepth(CurrentPageDepth);

                yield return StartCoroutine(this.currentPage.LoadAndInitialize(UseResourcesInsteadOfAssetbundles));
            }
            else
            {
                Debug.LogWarning("Page asset at index 0 is null!");
            }
        }

        /// <summary>
        /// Coroutines cannot return values, so the loaded prefab is handed back through the
        /// callback. The as cast yields null for an asset that is not a GameObject.
        /// </summary>
        private IEnumerator LoadPageCoroutine(int index, UnityAction<GameObject> callback)
        {
            GameObject asset = null;

            if (this.UseResourcesInsteadOfAssetbundles)
            {
                ResourceRequest request = this.cachedBook[index].LoadAsync();

                // Wait for load to complete.
                while (!request.isDone) { yield return null; }

                asset = request.asset as GameObject;
            }
            else
            {
                AssetBundleRequest request = this.cachedBook[index].LoadAsync_AB("bookResources", "prefab");

                // Wait for load to complete.
                while (!request.isDone) { yield return null; }

                asset = request.asset as GameObject;
            }

            callback(asset);
        }

        /// <summary>
        /// Does two jobs. When pageToDestroy is given, it waits for the turn, frees that controller
        /// and promotes nextPage to current. Then, if index is inside the book, it loads that page
        /// into a free controller as the new nextPage at depth 2.
        /// </summary>
        private IEnumerator LoadNextPageCoroutine_TwoPage(int index, float delay, BookPageController pageToDestroy)
        {
            if (this.nextPage != null)
            {
                if (this.nextPage.TutorialPage)
                {
                    Book.UI.ReadBookPanel.ActivateTutorial();
                }
                else
                {
                    Book.UI.ReadBookPanel.DeactivateTutorial();
                }
            }

            if (pageToDestroy != null)
            {
                // During the turn the outgoing page sits just under the incoming next page.
                pageToDestroy.SetDepth(CurrentPageDepth - 1f);
            }

            if (this.nextPage != null)
            {
                this.nextPage.SetDepth(CurrentPageDepth);
            }

            // The delay is the turn duration from NextPage, and the extra frame end lets the last
            // animation frame draw before the page is destroyed.
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
                yield return new WaitForEndOfFrame();
            }

            if (pageToDestroy != null)
            {
                pageToDestroy.DestroyPage();
                pageToDestroy.Available = true;

                this.currentPage = this.nextPage;
                this.currentPage.SetDepth(CurrentPageDepth);

                this.StartReadingNextPage();
            }


            // Past the last page nothing is loaded, and nextPage keeps pointing at the controller
            // just promoted.
            if (index < this.cachedBook.PageCount)
            {
                GameObject asset = null;
                yield return StartCoroutine(this.LoadPageCoroutine(index, (GameObject page) => { asset = page; }));

                if (asset != null)
                {
                    GameObject page = GameObject.Instantiate(asset);
                    BookPage bookPage = page.GetComponent<BookPage>();

                    this.nextPage = this.NextAvailablePage;
                    this.nextPage.Available = false;
                    this.nextPage.SetActivePage(bookPage);
                    this.nextPage.SetDepth(CurrentPageDepth - 1f);

                    yield return StartCoroutine(this.nextPage.LoadAndInitialize(UseResourcesInsteadOfAssetbundles));
                }
                else
                {
                    Debug.LogWarning("Page asset at index " + index + " is null!");
                }
            }

            // Don't need resources after page is loaded. Release them.
            var asyncOp = Resources.UnloadUnusedAssets();
            // Frees assets no longer referenced now that the old page has been destroyed; the nav
            // buttons wait for this to finish.
            while (!asyncOp.isDone) { yield return null; }

            Book.UI.ReadBookPanel.LoadMagicWandPage();
            Book.UI.ReadBookPanel.EnableNavButtons(false, this.currentPageIndex + 1);

            yield return null;
        }

        /// <summary>
        /// Ignores pageToDestroy and delay. It frees current and next, then rebuilds the window at
        /// the target index: current there, next at index + 1.
        /// </summary>
        private IEnumerator LoadPreviousPageCoroutine_TwoPage(int index, float delay, BookPageController pageToDestroy)
        {
            if (this.currentPage != null)
            {
                this.currentPage.DestroyPage();
                this.currentPage.Available = true;
            }

            if (this.nextPage != null)
            {
                this.nextPage.DestroyPage();
                this.nextPage.Available = true;
            }

            yield return StartCoroutine(this.LoadCurrentPageCoroutine(index));
            yield return StartCoroutine(this.LoadNextPageCoroutine_TwoPage(index + 1, 0f, null));

            Book.UI.LoadingPanel.SetActive(false);
            Book.UI.ReadBookPanel.LoadMagicWandPage();
            Book.UI.ReadBookPanel.EnableNavButtons(true, this.currentPageIndex + 1);

            if (this.currentPage.TutorialPage)
            {
                Book.UI.ReadBookPanel.ActivateTutorial();
            }
            else
            {
                Book.UI.ReadBookPanel.DeactivateTutorial();
            }

            this.StartReadingNextPage();
            yield return null;
        }

        private IEnumerator LoadPageFromThumbnailCoroutine_TwoPage(int index)
        {
            if (this.currentPage != null)
            {
                this.currentPage.DestroyPage();
                this.currentPage.Available = true;
            }

            if (this.nextPage != null)
            {
                this.nextPage.DestroyPage();
                this.nextPage.Available = true;
                // Cleared so the next-page loader called below sees no stale next page when it
                // checks the tutorial flag.
                this.nextPage = null;
            }

            yield return StartCoroutine(this.LoadCurrentPageCoroutine(index));
            // A jump to the last page loads no next page.
            if ((index + 1) < PageCount)
            {
                yield return StartCoroutine(this.LoadNextPageCoroutine_TwoPage(index + 1, 0f, null));
            }

            Book.UI.LoadingPanel.SetActive(false);
            Book.UI.ReadBookPanel.LoadMagicWandPage();
            Book.UI.ReadBookPanel.EnableNavButtons(true, this.currentPageIndex + 1);

            if (this.currentPage.TutorialPage)
            {
                Book.UI.ReadBookPanel.ActivateTutorial();
            }
            else
            {
                Book.UI.ReadBookPanel.DeactivateTutorial();
            }

            this.StartReadingNextPage();

            yield return null;
        }

        /// <summary>
        /// Rotates the three-page window forward. After the turn delay it frees the old previous
        /// page, moves current to previous at depth 1 and next to current at depth 3, starts
        /// reading, then loads index as the new next page.
        /// </summary>
        private IEnumerator LoadNextPageCoroutine_ThreePage(int index, float delay, BookPageController previous)
        {
            this.nextPage.ClearHighlights();

            if (this.nextPage != null)
            {
                if (this.nextPage.TutorialPage)
                {
                    Book.UI.ReadBookPanel.ActivateTutorial();
                }
                else
                {
                    Book.UI.ReadBookPanel.DeactivateTutorial();
                }
            }

            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
                yield return new WaitForEndOfFrame();
            }

            // This is the controller NextPage passed as previousPage, which drops out of the
            // window.
            if (previous != null)
            {
                previous.DestroyPage();
                previous.Available = true;
            }

            this.previousPage = this.currentPage;
            this.previousPage.SetDepth(CurrentPageDepth - 2f);

            this.currentPage = this.nextPage;
            this.currentPage.SetDepth(CurrentPageDepth);
            this.StartReadingNextPage();

            if (index < this.cachedBook.PageCount)
            {
                GameObject asset = null;
                yield return StartCoroutine(this.LoadPageCoroutine(index, (GameObject page) => { asset = page; }));

                if (asset != null)
                {
                    this.nextPage = this.NextAvailablePage;
                    this.nextPage.SetDepth(CurrentPageDepth - 1f);

                    GameObject page = GameObject.Instantiate(asset);
                    BookPage bookPage = page.GetComponent<BookPage>();

                    this.nextPage.Available = false;
                    this.nextPage.SetActivePage(bookPage);

                    yield return StartCoroutine(this.nextPage.LoadAndInitialize(UseResourcesInsteadOfAssetbundles));
                }
                else
                {
                    Debug.LogWarning("Page asset at index " + index + " + is null!");
                }
            }
            else
            {
                // There is no page after the new current one. The free controller is marked
                // available at the next-page depth, and nextPage is cleared.
                this.nextPage = this.NextAvailablePage;
                this.nextPage.Available = true;
                this.nextPage.SetDepth(CurrentPageDepth - 1f);
                this.nextPage = null;
            }

            var unload = Resources.UnloadUnusedAssets();
            while (!unload.isDone) { yield return null; }

            Book.UI.ReadBookPanel.LoadMagicWandPage();
            Book.UI.ReadBookPanel.EnableNavButtons(false, this.currentPageIndex + 1);

        }

        /// <summary>
        /// Mirror of the forward rotation. It frees the old next page, moves current to next and
        /// previous to current, then loads index - 1 as the new previous page when one exists.
        /// </summary>
        private IEnumerator LoadPreviousPageCoroutine_ThreePage(int index, float delay, BookPageController next)
        {
            this.previousPage.ClearHighlights();

            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
                yield return new WaitForEndOfFrame();
            }

            if (next != null)
            {
                next.DestroyPage();
                next.Available = true;
            }

            this.nextPage = this.currentPage;
            this.nextPage.SetDepth(CurrentPageDepth - 1f);

            this.currentPage = this.previousPage;
            this.currentPage.SetDepth(CurrentPageDepth);

            this.previousPage = null;

            this.StartReadingNextPage();

            if (index > 0)
            {
                GameObject asset = null;
                yield return StartCoroutine(this.LoadPageCoroutine(index - 1, (GameObject page) => { asset = page; }));

                if (asset != null)
                {
                    this.previousPage = this.NextAvailablePage;
                    // The controller's camera is off while the page loads and renders, and is
                    // switched on after a final Render.
                    this.previousPage.SetCameraEnabled(false);
                    this.previousPage.SetDepth(CurrentPageDepth - 2f);
                    this.previousPage.Render();

                    GameObject page = GameObject.Instantiate(asset);
                    BookPage bookPage = page.GetComponent<BookPage>();

                    this.previousPage.Available = false;
                    this.previousPage.SetActivePage(bookPage);

                    yield return StartCoroutine(this.previousPage.LoadAndInitialize(UseResourcesInsteadOfAssetbundles));

                    this.previousPage.Render();
                    this.previousPage.SetCameraEnabled(true);
                }
                else
                {
                    Debug.LogWarning("Page asset at index " + index + " is null!");
                }
            }
            else
            {
                // On the first page there is nothing before it. The free controller is left
                // available with its camera on, and previousPage is cleared.
                this.previousPage = this.NextAvailablePage;
                this.previousPage.Available = true;
                this.previousPage.SetDepth(CurrentPageDepth - 2f);
                this.previousPage.SetCameraEnabled(true);
                this.previousPage = null;
            }

            // nextPage here is the page that was current before the turn, so it is not null at
            // this point.
            this.nextPage.SetCameraEnabled(true);

            var unload = Resources.UnloadUnusedAssets();
            while (!unload.isDone) { yield return null; }

            Book.UI.ReadBookPanel.LoadMagicWandPage();
            Book.UI.ReadBookPanel.EnableNavButtons(false, this.currentPageIndex + 1);
        }

        /// <summary>
        /// Frees all three slots and rebuilds them around the target index. It loads current, then
        /// the next page with the TwoPage loader, then index - 1 as the previous page at depth 1.
        /// </summary>
        private IEnumerator LoadPageFromThumbnailCoroutine_ThreePage(int index)
        {
            if (this.previousPage != null)
            {
                this.previousPage.DestroyPage();
                this.previousPage.Available = true;
            }

            if (this.currentPage != null)
            {
                this.currentPage.DestroyPage();
                this.currentPage.Available = true;
            }

            if (this.nextPage != null)
            {
                this.nextPage.DestroyPage();
                this.nextPage.Available = true;
                this.nextPage = null;
            }

            yield return StartCoroutine(this.LoadCurrentPageCoroutine(index));
            if ((index + 1) < PageCount)
            {
                yield return StartCoroutine(this.LoadNextPageCoroutine_TwoPage(index + 1, 0f, null));
            }

            if ((index - 1) >= 0)
            {
                GameObject asset = null;
                yield return StartCoroutine(this.LoadPageCoroutine(index - 1, (GameObject page) => { asset = page; }));

                if (asset != null)
                {
                    this.previousPage = this.NextAvailablePage;
                    this.previousPage.SetDepth(CurrentPageDepth - 2f);

                    GameObject page = GameObject.Instantiate(asset);
                    BookPage bookPage = page.GetComponent<BookPage>();

                    this.previousPage.Available = false;
                    this.previousPage.SetActivePage(bookPage);

                    yield return StartCoroutine(this.previousPage.LoadAndInitialize(UseResourcesInsteadOfAssetbundles));
                }
                else
                {
                    Debug.LogWarning("Page asset at index " + index + " is null!");
                }
            }

            var unload = Resources.UnloadUnusedAssets();
            while (!unload.isDone) { yield return null; }

            Book.UI.LoadingPanel.SetActive(false);
            Book.UI.ReadBookPanel.LoadMagicWandPage();
            Book.UI.ReadBookPanel.EnableNavButtons(true, this.currentPageIndex + 1);

            this.StartReadingNextPage();
        }

        private IEnumerator LoadNextPageCoroutine_TwoPageWithLoad(int index, float delay, BookPageController pageToDestroy)
        {
            // Forward turns in this mode behave exactly like TwoPages.
            yield return StartCoroutine(this.LoadNextPageCoroutine_TwoPage(index, delay, pageToDestroy));
        }

        /// <summary>
        /// The old current page becomes the next page and keeps the top depth while the
        /// interstitial panel shows. The previous page loads at depth 2 and is turned backward over
        /// it. After the turn the two depths swap.
        /// </summary>
        private IEnumerator LoadPreviousPageCoroutine_TwoPageWithLoad(int index, float delay, BookPageController next)
        {
            this.currentPage.ClearHighlights();
            Book.UI.InterstitialLoadPanel.SetActive(true);

            if (next != null)
            {
                next.DestroyPage();
                next.Available = true;
            }

            this.nextPage = this.currentPage;
            this.nextPage.SetDepth(CurrentPageDepth);

            this.currentPage = null;

            GameObject asset = null;
            yield return StartCoroutine(this.LoadPageCoroutine(index, (GameObject page) => { asset = page; }));

            if (asset != null)
            {
                GameObject page = GameObject.Instantiate(asset);
                BookPage bookPage = page.GetComponent<BookPage>();

                this.currentPage = this.NextAvailablePage;
                this.currentPage.SetDepth(CurrentPageDepth - 1f);
                this.currentPage.Available = false;
                this.currentPage.SetActivePage(bookPage);

                yield return StartCoroutine(this.currentPage.LoadAndInitialize(UseResourcesInsteadOfAssetbundles));
                // The turn starts as soon as the page has initialized; the WaitForSeconds below
                // covers its length.
                this.currentPage.TurnBackward(PageTurnBackDuration);
            }
            else
            {
                Debug.LogWarning("Page asset at index 0 is null!");
            }

            Book.UI.InterstitialLoadPanel.SetActive(false);

            // Wait for page turn to complete.
            yield return new WaitForSeconds(PageTurnBackDuration);
            this.nextPage.SetDepth(CurrentPageDepth - 1f);
            this.currentPage.SetDepth(CurrentPageDepth);

            // Called once the turn animation has finished.
            this.currentPage.RemoveRenderTexture();

            this.StartReadingNextPage();

            // Don't need resources after page is loaded. Release them.
            var unload = Resources.UnloadUnusedAssets();
            while (!unload.isDone) { yield return null; }

            Book.UI.ReadBookPanel.LoadMagicWandPage();
            Book.UI.ReadBookPanel.EnableNavButtons(false, this.currentPageIndex + 1);
        }

        private IEnumerator LoadPageFromThumbnailCoroutine_TwoPageWithLoad(int index)
        {
            // Thumbnail jumps in this mode reuse the TwoPage rebuild.
            yield return StartCoroutine(this.LoadPageFromThumbnailCoroutine_TwoPage(index));
        }
        #endregion

        private void StartReadingNextPage()
        {
            // ReadMyself leaves the new page silent; every other mode starts reading it
            // automatically.
            if (Book.Mode != Book.ReadMode.ReadMyself)
            {
                this.currentPage.StartReading();
            }
        }

        private void ReportPageJump()
        {
            // Passes the already updated currentPageIndex to subscribers, if there are any.
            if (this.OnPageJump != null)
            {
                this.OnPageJump(this.currentPageIndex);
            }
        }
    }
}
