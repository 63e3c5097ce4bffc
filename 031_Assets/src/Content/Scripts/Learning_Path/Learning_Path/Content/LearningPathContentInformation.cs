using LibraryContent.Database;

namespace LearningPath
{
    /// <summary>
    /// Hold temporary learning path infomation
    /// </summary>
    public static class LearningPathContentInformation
    {
        /// <summary>
        /// Recently started content
        /// </summary>
        private static Content recentlyStartedContent;

        /// <summary>
        /// Readonly propertiy for recently started content
        /// </summary>
        public static Content RecentlyStartedContent
        {
            get { return recentlyStartedContent; }
        }

        /// <summary>
        /// Set the recently started content
        /// </summary>
        /// <param name="content"></param>
        public static void SetRecentlyStartedContent(Content content) => recentlyStartedContent = content;

        public static void ResetRecentlyStartedContent() { recentlyStartedContent = null; }
    }
}
