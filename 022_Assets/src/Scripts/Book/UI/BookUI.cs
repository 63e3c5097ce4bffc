/*
 * Holds the book's panels and exposes them read-only. It also polls the screen size every frame
 * and raises OnScreenSizeChanged whenever the width or height differs from the last size seen.
 */
using System;
using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// The book's UI root: the reading, loading, interstitial and error panels.
    /// </summary>
    public class BookUI : MonoBehaviour
    {
        public event Action OnScreenSizeChanged;

        [SerializeField]
        private Panel_ReadBook readBookPanel;

        [SerializeField]
        private Panel_Loading loadingPanel;

        [SerializeField]
        private Panel_InterstitialLoad interstitialLoadPanel;

        [SerializeField]
        private Panel_Error errorPanel;

        /// <summary>
        /// Both fields start at zero, so the first Update normally sees a change and raises the
        /// event once at startup.
        /// </summary>
        private int screenWidth;
        private int screenHeight;

        public Panel_ReadBook ReadBookPanel { get { return readBookPanel; } }

        public Panel_Loading LoadingPanel { get { return loadingPanel; } }

        public Panel_InterstitialLoad InterstitialLoadPanel { get { return interstitialLoadPanel; } }

        public Panel_Error ErrorPanel { get { return errorPanel; } }

        /// <summary>Width over height of the screen the book is shown on.</summary>
        public float AspectRatio { get { return (float)Screen.width / Screen.height; } }

        private void Update()
        {
            if (Screen.width != screenWidth || Screen.height != screenHeight)
            {
                screenWidth = Screen.width;
                screenHeight = Screen.height;

                if (OnScreenSizeChanged != null)
                {
                    // Handlers run inside Update at most once per frame, however many size changes
                    // happened between frames.
                    OnScreenSizeChanged();
                }
            }
        }
    }
}
