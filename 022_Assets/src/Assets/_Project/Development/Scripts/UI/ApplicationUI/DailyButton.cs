/*
 * Starts playback of the Content assigned through DailyButtonContent when the button is clicked,
 * and logs a warning instead when no content has been assigned.
 */
namespace ApplicationUI
{
    using LibraryContent;
    using LibraryContent.Database;
    using UnityEngine;
    using UnityEngine.UI;

    public class DailyButton : MonoBehaviour
    {
        private Content dailyButtonContent;

        public Content DailyButtonContent
        {
            get { return dailyButtonContent; }
            set { dailyButtonContent = value; }
        }

        public void ClickDailyButton()
        {
            // Content must be set before a click; a null value stops here, and no playback request
            // is issued.
            if (dailyButtonContent == null)
            {
                Debug.LogWarning("No contents data in daily button");
                return;
            }

            PlayContent();
        }

        private void PlayContent()
        {
            if (dailyButtonContent == null)
            {
                Debug.LogWarning("No content so can not play");
                return;
            }

            ContentPlaybackRequest.IssueContentPlaybackRequest(dailyButtonContent, true);
        }
    }
}
