using System;
using System.Collections.Generic;
using LibraryContent;
using UnityEngine;
using UnityEngine.UI;

namespace Acronym
{
    [Serializable]
    public class DisableUIElement
    {
        public GameObject Target;
        public DisableScope Scope;
    }

    public class Panel_ReadBook : Panel_Base
    {
        public delegate void NavButtonChangeDelegate(bool active);
        public delegate void ReadingChangeDelegate(bool isReading);
        
        public event NavButtonChangeDelegate OnNavButtonChange;
        public event ReadingChangeDelegate OnReadingChange;

        [SerializeField, Tooltip("Device-specific disables; use Scope to apply to all platforms or a specific one.")]
        private List<DisableUIElement> disableOnDevice = new List<DisableUIElement>();

        [SerializeField]
        private GameObject previousButton;

        [SerializeField]
        private GameObject nextButton;

        [SerializeField]
        private GameObject restartButton;

        [SerializeField]
        private GameObject magicWandButton;

        [SerializeField]
        private GameObject thumbnailButton;

        [SerializeField]
        private GameObject pageNumberImage;

        /// <summary>
        /// Text showing the current page number.
        /// </summary>
        [SerializeField]
        private Text pageNumberText;

        /// <summary>
        /// Object parent to the wand button and its tween.
        /// </summary>
        [SerializeField]
        private GameObject magicWand;

        /// <summary>
        /// Forces a disable on just previous on next enable call.
        /// </summary>
        public bool DisablePreviousButton;

        /// <summary>
        /// Forces a disable on just next on next enable call.
        /// </summary>
        public bool DisableNextButton;

        private Panel_Pause pausePanel;

        private Panel_Thumbnails thumbnailsPanel;

        private RectTweenWidthHeight nextButtonTween;


        public Panel_Pause PausePanel
        {
            get
            {
                if (pausePanel == null)
                {
                    pausePanel = GetComponentInChildren<Panel_Pause>(true);
                }

                return pausePanel;
            }
        }

        public Panel_Thumbnails ThumbnailsPanel
        {
            get
            {
                if (thumbnailsPanel == null)
                {
                    thumbnailsPanel = GetComponentInChildren<Panel_Thumbnails>(true);
                }

                return thumbnailsPanel;
            }
        }

        private RectTweenWidthHeight NextButtonTween
        {
            get
            {
                if (nextButtonTween == null)
                {
                    nextButtonTween = nextButton.GetComponent<RectTweenWidthHeight>();
                }

                return nextButtonTween;
            }
        }

        private MagicWand.MagicWandPage __magicWandPage;

        /// <summary>
        /// Tracks the current page load magic wand if has one and passes the page to magic wand objects on the page
        /// game object.
        /// </summary>
        public MagicWand.MagicWandPage MagicWandPage
        {
            get
            {
                return __magicWandPage;
            }
            private set
            {
                if (value != MagicWandPage)
                {
                    __magicWandPage = value;

                    MagicWand.IMagicWandPageClient[] clients = magicWand.GetComponents<MagicWand.IMagicWandPageClient>();

                    foreach (MagicWand.IMagicWandPageClient client in clients)
                    {
                        client.SetPage(MagicWandPage);
                    }

                    if (MagicWandPage == null)
                    {
                        magicWand.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// When true, enabling the nav buttons is delayed until reading has been done.
        /// </summary>
        private static bool ENB_requireNarrationCompleteBeforeUIAppears = false;
        
        /// <summary>
        /// Is called with requesting instance wants to have the buttons instant moved to there final position.
        /// </summary>
        private bool ENB_instant;
        
        /// <summary>
        /// Is true when requester state they are ready to have the nav buttons move to there final position and delay them
        /// if _requireNarrationCompleteBeforeUIAppears is true.
        /// </summary>
        private bool ENB_enabled;
 
        /// <summary>
        /// True on any call to read, false when reading has stopped.
        /// </summary>
        private bool ENB_isReading;

        /// <summary>
        /// True when reading has ended, false when reading has just started.
        /// </summary>
        private bool ENB_readingDone;

        /// <summary>
        /// Page number to display on the nav buttons that are passed to EnableNavButtons.
        /// </summary>
        private int ENB_pageNumber;
        
        /// <summary>
        /// Prevents callbacks of EnableNavButtons calling OnNavButtonChange multiple time.
        /// </summary>
        private bool ENB_buttonsShowing;

        /// <summary>
        /// NextButton Should already be highlighted or about to be highlighted.
        /// Cache the fact it already is so we don't play the UI tween again.
        /// </summary>
        private bool m_nextButtonHighlighted;

        public bool NavButtonsEnabled { get { return ENB_enabled; } }

        public bool IsReading { get { return ENB_isReading; } }
        
        public static void SetRequireNarrationCompleteBeforeUIAppears(bool required)
        {
            ENB_requireNarrationCompleteBeforeUIAppears = required;
        }

        /// <summary>
        /// Makes sure it knows we are not playing music.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            if (Book.Audio != null)
            {
                Book.Audio.FadeOutMusic(0.5f);
            }

            PausePanel.SetActive(false);
            ThumbnailsPanel.SetActive(false);

            NextButtonTween.Sample(0);
            NextButtonTween.enabled = false;

            // Show the restart button only when not reading alone
            restartButton.SetActive(Book.Mode != Book.ReadMode.ReadMyself);
        }

        public void Pause()
        {
            Book.Pause();
            PausePanel.SetActive(true);
        }

        public void Restart()
        {
            Book.Loader.RestartPage();
            if (OnReadingChange != null)
            {
                OnReadingChange(true);
            }
        }

        public void PreviousPage()
        {
            Book.PageTurnMethod.PreviousPage();
        }

        public void NextPage()
        {
            Book.PageTurnMethod.NextPage();
            UnhighlightNextButton();
            DeactivateTutorial();
        }

        /// <summary>
        /// Looks for a game object with a page magic wand on it, and if found will pass it to all magic wand client on the
        /// the magic wand game object. Magic wand clients are object that just take and hold on to the page information.
        /// </summary>
        public void LoadMagicWandPage()
        {
            BookPage currentPage = Book.Loader.CurrentPage;
            MagicWand.MagicWandPage page = currentPage.GetComponentInChildren<MagicWand.MagicWandPage>();
            MagicWandPage = page;

            MagicWand.IMagicWandBookListener[] bookListeners = magicWand.GetComponents<MagicWand.IMagicWandBookListener>();

            foreach (MagicWand.IMagicWandBookListener bookListener in bookListeners)
            {
                bookListener.NewBookPage(Book.Loader.CurrentPageIndex + 1);
            }
        }

        /// <summary>
        /// Clear last loaded magic wand page and pass it to all magic wand client on the magic wand game object.
        /// </summary>
        public void ClearMagicWandPage()
        {
            MagicWandPage = null;
        }

        /// <summary>
        /// Sets the Enable Nav Buttons flag for an instant of a duration transition to the page.
        /// </summary>
        /// <param name="instant">Nav button should just be at there final position.</param>
        public void EnableNavButtons(bool instant)
        {
            EnableNavButtons(instant, Book.Loader.CurrentPageIndex + 1);
        }

        /// <summary>
        /// Sets the Enable Nav buttons with page number to start the button off screen with the page number on it.
        /// </summary>
        /// <param name="instant">Nav button should just be at there final position.</param>
        /// <param name="pageNumber">Cosmetic page number to show on page, relatively passed along for button creation.</param>
        public void EnableNavButtons(bool instant, int pageNumber)
        {
            ENB_instant = instant;
            ENB_pageNumber = pageNumber;

            if (ENB_requireNarrationCompleteBeforeUIAppears == false || ENB_readingDone == true)
            {
                _EnableNavButtons();
            }
            ENB_enabled = true;
        }

        /// <summary>
        /// Tells the nav button panel that reading had begin, so is the button is able to see its reading state.
        /// </summary>
        public void ReadingStarted()
        {
            ENB_isReading = true;
            if (OnReadingChange != null)
            {
                OnReadingChange(true);
            }
        }

        /// <summary>
        /// Tells the nav button panel that reading had end, so is the button is able to see its reading state, and if buttons are
        /// allow to show then it will show them now.
        /// </summary>
        public void ReadingDone()
        {
            ENB_isReading = false;
            if (OnReadingChange != null)
            {
                OnReadingChange(false);
            }

            if (ENB_enabled)
            {
                _EnableNavButtons();
            }
            else
            {
                ENB_readingDone = true;
            }
        }

        /// <summary>
        /// Shows the nav buttons using the stored page number and instant flag.
        /// </summary>
        public void _EnableNavButtons()
        {
            if (ENB_buttonsShowing == true)
            {
                // already showing
                return;
            }

            ENB_buttonsShowing = true;
            if (OnNavButtonChange != null)
            {
                OnNavButtonChange(true);
            }
            pageNumberText.text = ENB_pageNumber.ToString();

            if (Book.Loader.HasPreviousPage && DisablePreviousButton == false)
            {
                previousButton.SetActive(true);
                PlayPositionTween(previousButton, false, ENB_instant);
            }
            else
            {
                previousButton.SetActive(false);
            }

            if (Book.Loader.HasNextPage && DisableNextButton == false)
            {
                nextButton.SetActive(true);
                PlayPositionTween(nextButton, false, ENB_instant);
            }
            else
            {
                nextButton.SetActive(false);
            }

            if (MagicWandPage != null)
            {
                magicWandButton.SetActive(true);
                PlayPositionTween(magicWandButton, false, ENB_instant);
            }
            else
            {
                magicWandButton.SetActive(false);
            }

            // Show the restart button only when not reading alone
            if (Book.Mode != Book.ReadMode.ReadMyself)
            {
                restartButton.SetActive(true);
                PlayPositionTween(restartButton, false, ENB_instant);
            }
            else
            {
                restartButton.SetActive(false);
            }           

            PlayPositionTween(thumbnailButton, false, ENB_instant);
            PlayPositionTween(pageNumberImage, false, ENB_instant);

            ContentApplication.ShowOverlay();
        }

        /// <summary>
        /// Disables Nav Buttons, but also reset the internal state machine as it can but toggled on, and then off, in quick
        /// succession.
        /// </summary>
        public void DisableNavButtons(bool instant)
        {
            ENB_enabled = false;

            if (ENB_buttonsShowing == false)
            {
                return;
            }

            ENB_readingDone = false;
            ENB_buttonsShowing = false;

            if (OnNavButtonChange != null)
            {
                OnNavButtonChange(false);
            }

            PlayPositionTween(previousButton, true, instant);
            PlayPositionTween(nextButton, true, instant);
            PlayPositionTween(magicWandButton, true, instant);
            PlayPositionTween(restartButton, true, instant);
            PlayPositionTween(thumbnailButton, true, instant);
            PlayPositionTween(pageNumberImage, true, instant);

            ContentApplication.HideOverlay();
        }

        public void DisablePreviousNextButtons()
        {
            PlayPositionTween(previousButton, true, true);
            PlayPositionTween(nextButton, true, true);
        }

        public void ActivateTutorial()
        {
            UIEnableInMode[] uiEnabledInMode = GetComponentsInChildren<UIEnableInMode>(true);
            foreach (UIEnableInMode enableInMode in uiEnabledInMode)
            {
                enableInMode.Activate();
            }
        }

        public void DeactivateTutorial()
        {
            UIEnableInMode[] uiEnabledInMode = GetComponentsInChildren<UIEnableInMode>(true);
            foreach (UIEnableInMode enableInMode in uiEnabledInMode)
            {
                enableInMode.Deactivate();
            }
        }

        public void HighlightNextButton()
        {
            if (m_nextButtonHighlighted)
            {
                return;
            }
            if (nextButton.activeInHierarchy)
            {
                NextButtonTween.ResetAndPlay(true);
                nextButton.SetActive(true);
            }

            m_nextButtonHighlighted = true;
        }

        public void UnhighlightNextButton()
        {
            NextButtonTween.Sample(0);
            NextButtonTween.enabled = false;
            m_nextButtonHighlighted = false;
        }

        private void PlayPositionTween(GameObject go, bool forward, bool instant)
        {
            if (disableOnDevice.Find(dod => dod.Target == go && (dod.Scope == DisableScope.Always || !Application.isEditor)) != null)
            {
                go.SetActive(false);
                return;
            }

            RectTweenPosition tween = go.GetComponent<RectTweenPosition>();

            if (tween != null)
            {
                if (instant)
                {
                    tween.NormalizedTime = forward ? 1 : 0;
                    tween.enabled = false;
                }
                else
                {
                    tween.ResetAndPlay(forward);
                }
            }

            Button button = go.GetComponent<Button>();

            if (button != null)
            {
                button.interactable = !forward;
            }
        }
    }
}
