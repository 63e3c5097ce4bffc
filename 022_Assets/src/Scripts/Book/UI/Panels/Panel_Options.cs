/*
 * Options panel for restoring purchases: it shows the shared loading panel, and the success and
 * failure callbacks hide it again.
 */
using UnityEngine;

namespace Acronym
{
    public class Panel_Options : Panel_Base
    {
        public void RestorePurchases()
        {
            BookUI bookUI = Book.UI;
            bookUI.LoadingPanel.SetActive(true);

        }

        public void OnRestoreSucceeded()
        {
            Debug.LogWarning("restore succeeded");
            BookUI bookUI = Book.UI;
            bookUI.LoadingPanel.SetActive(false);
        }

        /// <summary>
        /// On failure the loading panel is hidden first, then the error panel shows a fixed title
        /// with the received error text.
        /// </summary>
        public void OnRestoreFailed(string error)
        {
            Debug.LogWarning("restore failed: " + error);
            BookUI bookUI = Book.UI;
            bookUI.LoadingPanel.SetActive(false);

            bookUI.ErrorPanel.Show("Unable to restore purchases. Received error:", error);
        }
    }
}
