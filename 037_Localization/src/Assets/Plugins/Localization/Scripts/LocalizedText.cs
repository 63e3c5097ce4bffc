using System;

namespace Localization
{
    /// <summary>
    /// Helper class to streamline use of localization in per-frame Update() loops.
    /// </summary>
    public class LocalizedText
    {
        private string localizedCache = "";
        private DateTime lastTextUpdate = DateTime.MinValue;

        /// <summary>
        /// Gets or sets the source text.
        /// </summary>
        /// <value>The source text.</value>
        public string SourceText { get; set; }

        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            get
            {
                string result = localizedCache;

                // Refetches only when a language change was stamped after this cache was filled.
                if (Localization.LastLocalizationChange.CompareTo(lastTextUpdate) > 0)
                {
                    result = Localization.LT(SourceText);
                    localizedCache = result;

                    // Don't update the time if localization hasn't been initialized yet
                    if (Localization.LocalizationInitialized) lastTextUpdate = DateTime.Now;
                }

                return result;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalizedText"/> class.
        /// </summary>
        /// <param name="sourceText">Source text.</param>
        public LocalizedText(string sourceText)
        {
            SourceText = sourceText;
            // If this is the first use of Localization, LT runs its static constructor first. The
            // default language is then loaded before the timestamp below, so it does not cause an
            // immediate refetch.
            localizedCache = Localization.LT(SourceText);
            lastTextUpdate = DateTime.Now;
        }

        /// <summary>
        /// Forces the cache to be re-fetched.
        /// </summary>
        public void ForceRefetchCache()
        {
            localizedCache = Localization.LT(SourceText);
            lastTextUpdate = DateTime.Now;
        }
    }
}
