/*
 * Shows and hides a purchase popup whose title and body come from localization keys chosen by
 * platform, and sends kids-lock requests to handlers of a static accounts-page event, falling back
 * to a local popup object. The event is static, so every panel instance shares one handler list,
 * which starts as an empty delegate rather than null.
 */
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using Localization;

namespace LearningPath
{
    public class PurchasePopupPanel : MonoBehaviour
    {
        /// <summary>
        /// Popup panel gameobject
        /// </summary>
        [SerializeField, Tooltip("Popup panel gameobject")]
        private GameObject popupPanel;

        /// <summary>
        /// Kids lock gameobject
        /// </summary>
        [SerializeField, Tooltip("Kids lock gameobject")]
        private GameObject kidsLockPopup;

        /// <summary>
        /// Title text
        /// </summary>
        [SerializeField, Tooltip("Title text")]
        private Text titleText;

        /// <summary>
        /// Substance text
        /// </summary>
        [SerializeField, Tooltip("Substance text")]
        private Text substanceText;

        /// <summary>
        /// Open account page action
        /// </summary>
        private static UnityAction onOpenAccountsPage = () => { };

        /// <summary>
        /// Called when open accounts page
        /// </summary>
        public static event UnityAction OnOpenAccountsPage
        {
            // Handlers are combined onto the static delegate, so they stay attached across panel
            // instances until removed.
            add { onOpenAccountsPage += value; }
            remove { onOpenAccountsPage -= value; }
        }

        /// <summary>
        /// Either text field may be unassigned and is then skipped; both strings are looked up
        /// through Localization.LT.
        /// </summary>
        private void SetPopupInformation(string title, string substance)
        {
            if (titleText != null)
            {
                string titleString = Localization.Localization.LT(title);
                titleText.text = titleString;
            }

            if (substanceText != null)
            {
                string substanceString = Localization.Localization.LT(substance);
                substanceText.text = substanceString;
            }
        }

        /// <summary>
        /// Open popup
        /// </summary>
        public void OpenPopup()
        {
            // Android gets its own body key; every other platform uses the generic one, and both
            // share the same title key.
            popupPanel.SetActive(true);
            if(Application.platform.Equals(RuntimePlatform.Android))
            {
                SetPopupInformation("PURCHASE_POPUP_TITLE", "PURCHASE_POPUP_SUBSTANCE_ANDROID");
            }
            else
            {
                SetPopupInformation("PURCHASE_POPUP_TITLE", "PURCHASE_POPUP_SUBSTANCE");
            }
        }

        public void OpenKidsLock()
        {
            // When the delegate has handlers, they handle the request and the local kids-lock
            // popup is not shown.
            if(onOpenAccountsPage.GetInvocationList().Length > 0)
            {
                onOpenAccountsPage();
            }
            else
            {
                if (kidsLockPopup == null)
                    return;

                kidsLockPopup.SetActive(true);
            }


        }

        /// <summary>
        /// Logs the press and closes the popup.
        /// </summary>
        public void PurchaseButtonEvent()
        {
            Debug.Log("PurchaseButtonEvent");
            ClosePopup();
        }
        /// <summary>
        /// Close popup panel
        /// </summary>
        public void ClosePopup()
        {
            // popupPanel must be assigned in the inspector, since both OpenPopup and ClosePopup
            // use it without a null check.
            popupPanel.SetActive(false);
        }
    }
}
