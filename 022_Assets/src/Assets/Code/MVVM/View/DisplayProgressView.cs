/*
 * Shows player statistics in five UI text fields, each bound to a data key of an attached view
 * model. On attach it pulls all five values at once. After that, each change notification updates
 * only the field whose key matches. The RefreshStatistics button handler sends an action back to
 * the view models through the base View.
 */
using UnityEngine;

using FenlaTra.MVVM;
using FenlaTra.MVVM.View;
using UnityEngine.UI;

namespace FenlaTra.MVVM.View
{
    public class DisplayProgressView : View
    {
        [SerializeField]
        Text TotalGamesPlayedText;
        [SerializeField]
        Text TotalGamesSuccessText;
        [SerializeField]
        Text AverageGamesSuccessText;
        [SerializeField]
        Text TotalGameTimeText;
        [SerializeField]
        Text AverageGameTimeText;

        /// <summary>
        /// Replays a change for every key, so the text fields show current values as soon as the
        /// context is attached instead of waiting for the next change.
        /// </summary>
        protected override void OnDataContextAttached(IDataContext context)
        {
            OnDataContextDataChange(context, "PlayCount");
            OnDataContextDataChange(context, "SuccessCount");
            OnDataContextDataChange(context, "AverageSuccessRate");
            OnDataContextDataChange(context, "PlayTime");
            OnDataContextDataChange(context, "AveragePlayTime");
        }

        protected override void OnDataContextDataChange(IDataContext context, string property)
        {
            // Keys are compared case-sensitively and must equal the names in the view model's Data
            // attributes. A notification for any other key updates nothing.
            if (string.Compare(property, "PlayCount") == 0)
            {
                string value;
                context.TryGetValue("PlayCount", out value);

                // Text fields left unassigned in the inspector are skipped, so the view still
                // works with only some of the five labels wired.
                if(TotalGamesPlayedText != null)
                {
                    TotalGamesPlayedText.text = value;
                }
            }

            if (string.Compare(property, "SuccessCount") == 0)
            {
                string value;
                context.TryGetValue("SuccessCount", out value);

                if (TotalGamesSuccessText != null)
                {
                    TotalGamesSuccessText.text = value;
                }
            }

            if (string.Compare(property, "AverageSuccessRate") == 0)
            {
                string value;
                context.TryGetValue("AverageSuccessRate", out value);

                if (AverageGamesSuccessText != null)
                {
                    AverageGamesSuccessText.text = value;
                }
            }

            if (string.Compare(property, "PlayTime") == 0)
            {
                string value;
                context.TryGetValue("PlayTime", out value);

                if (TotalGameTimeText != null)
                {
                    TotalGameTimeText.text = value;
                }
            }

            if (string.Compare(property, "AveragePlayTime") == 0)
            {
                string value;
                context.TryGetValue("AveragePlayTime", out value);

                if (AverageGameTimeText != null)
                {
                    AverageGameTimeText.text = value;
                }
            }
        }

        /// <summary>
        /// Sends the RefreshDatabase action to every attached view model that declares it. If none
        /// does, the base View logs a warning.
        /// </summary>
        public void RefreshStatistics()
        {
            SendAction("RefreshDatabase");
        }
    }
}
