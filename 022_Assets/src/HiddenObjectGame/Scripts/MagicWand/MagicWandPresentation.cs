/*
 * Plays the current page's intro clip each time this component is enabled, limited by TriggerAudio
 * to every time, once per page visit, or once per page number for the component's lifetime.
 * NewBookPage resets the per-page flag and records the page number.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Acronym.MagicWand
{
    public class MagicWandPresentation : MonoBehaviour, IMagicWandPageClient, IMagicWandBookListener
    {
        public Trigger TriggerAudio;

        private MagicWandPage page;
        private bool playedOnCurrentPage;
        private int currentPageNumber;
        /// <summary>
        /// Page numbers whose intro has played. The set is never cleared, so OncePerBook plays each
        /// page's intro at most once.
        /// </summary>
        private HashSet<int> playedOnPages = new HashSet<int>();

        void IMagicWandPageClient.SetPage(MagicWandPage page) {
            this.page = page;
        }

        /// <summary>
        /// Resets the per-page flag; the page number keys the OncePerBook check.
        /// </summary>
        void IMagicWandBookListener.NewBookPage(int pageNumber) {
            playedOnCurrentPage = false;
            currentPageNumber = pageNumber;
        }

        private void OnEnable() {
            switch (TriggerAudio) {
                case Trigger.EveryTime:
                    PlayIntro();
                    break;
                case Trigger.OncePerPage:
                    if (!playedOnCurrentPage) {
                        PlayIntro();
                    }
                    break;
                case Trigger.OncePerBook:
                    if (!playedOnPages.Contains(currentPageNumber)) {
                        PlayIntro();
                    }
                    break;
            }
        }

        /// <summary>
        /// Marks the intro as played only when a clip actually started, so a page without a clip
        /// does not use up its play.
        /// </summary>
        private void PlayIntro() {
            if (page != null && page.IntroClip != null && page.IntroClip.Clip != null) {
                Book.Audio.PlayEffect(page.IntroClip);
                playedOnCurrentPage = true;
                playedOnPages.Add(currentPageNumber);
            }
        }
    }
}
