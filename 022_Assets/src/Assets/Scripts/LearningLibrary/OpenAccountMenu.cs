/*
 * Handles the purchase popup's request to open the accounts page by showing a KidsLockPopup found
 * under the PurchasePopupPanel in the scene. If the account is offline, or backend or network
 * access is unavailable, it shows a localized notice instead and stops there.
 */
using UnityEngine;
using LearningPath;
using Accounts;
using ApplicationUI;
using Localization;

namespace LearningLibrary
{
    public class OpenAccountMenu : MonoBehaviour
    {
        private void Awake()
        {
            PurchasePopupPanel.OnOpenAccountsPage += PurchasePopupPanel_OnOpenAccountsPage;
        }

        private void OnDestroy()
        {
            PurchasePopupPanel.OnOpenAccountsPage -= PurchasePopupPanel_OnOpenAccountsPage;
        }

        private void PurchasePopupPanel_OnOpenAccountsPage()
        {
            bool networkAvailable = (AppSystem.AppStateVariables.BackendAccessAvailable
                && AppSystem.AppStateVariables.NetworkAccessAvailable);

            AccountManager accountManager = AccountManager.Instance();
            if (accountManager.Authentication.IsOffline || !networkAvailable)
            {
                ApplicationUI.CommonUI.Instance.Notice(Localization.Localization.LT("DNS_FAILURE"));
                return;
            }

            PurchasePopupPanel purchasePopupPanel = FindObjectOfType<PurchasePopupPanel>();
            // If there is no panel in the scene, there is nothing to show, so the event is
            // ignored.
            if (purchasePopupPanel == null)
            {
                return;
            }

            // Passing true includes inactive children, so a hidden popup can still be found and
            // then activated.
            KidsLockPopup[] popups = purchasePopupPanel.GetComponentsInChildren<KidsLockPopup>(true);
            if (popups != null && popups.Length > 0)
            {
                // Grab the first one, which should be the only one, and show it.
                var popup = popups[0];
                popup.gameObject.SetActive(true);
            }
        }
    }
}
