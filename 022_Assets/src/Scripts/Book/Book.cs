// Callers write the momentum mode as BookMode.AUDIO_MOMENTUM: one enum under two names.
global using BookMode = Acronym.Book.ReadMode;
using UnityEngine;
using LibraryContent;

namespace Acronym
{
    /// <summary>
    /// Static access to the parts of the book scene: its loader, UI, audio and page turn.
    /// </summary>
    public static class Book
    {
        public enum ReadMode
        {
            ReadToMe,
            ReadMyself,
            RecordableDefault,
            RecordableMixed,
            AUDIO_MOMENTUM
        }

        public static ReadMode Mode = ReadMode.ReadToMe;

        private static BookLoader loader;
        private static BookUI ui;
        private static BookAudio audio;
        private static BookPageTurn pageTurn;
        private static readonly PageTurnMethods pageTurnMethod = new PageTurnMethods();

        public static BookLoader Loader { get { return Find(ref loader); } }

        public static BookUI UI { get { return Find(ref ui); } }

        public static BookAudio Audio { get { return Find(ref audio); } }

        public static BookPageTurn PageTurn { get { return Find(ref pageTurn); } }

        public static PageTurnMethods PageTurnMethod { get { return pageTurnMethod; } }

        public static bool Paused { get; private set; }

        public static bool HotSpotsEnabled { get; private set; }

        /// <summary>
        /// Pauses the narration and effects; page hot spots stop answering until resumed.
        /// </summary>
        public static void Pause()
        {
            Paused = true;
            HotSpot(false);
            if (Audio != null)
            {
                Audio.Pause(true);
            }
        }

        public static void Resume()
        {
            Paused = false;
            HotSpot(true);
            if (Audio != null)
            {
                Audio.Pause(false);
            }
        }

        /// <summary>
        /// Makes the active page's hot spots (its word buttons) answer or not.
        /// </summary>
        public static void HotSpot(bool enabled)
        {
            HotSpotsEnabled = enabled;
        }

        private static T Find<T>(ref T cached) where T : Object
        {
            if (cached == null)
            {
                cached = Object.FindObjectOfType<T>();
            }

            return cached;
        }

        /// <summary>
        /// Page turns asked for by buttons, thumbnails and the pen.
        /// </summary>
        public class PageTurnMethods
        {
            public void NextPage()
            {
                Loader.NextPage();
            }

            public void PreviousPage()
            {
                // The three page window turns the previous page back over; the others load it behind the loading panel.
                BookPageTransition transition = new BookPageTransition();
                transition.StopCurrentPageDuration = (Loader.PageLoadType == BookPageLoadTypes.ThreePages) ? BookLoader.PageTurnBackDuration : 0f;
                transition.ShowLoadingpanel = (Loader.PageLoadType == BookPageLoadTypes.TwoPages);
                Loader.PreviousPage(transition);
            }

            public void LoadPage(int index)
            {
                Loader.LoadPageFromThumbnail(index);
            }
        }
    }
}
