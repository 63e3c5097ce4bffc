/*
 * Shows a one-button popup with a given title and hides it on OnClose; showing it also closes the
 * shared loading overlay.
 */
namespace ApplicationUI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class UserNotice : MonoBehaviour
    {
        [SerializeField][Tooltip("One button popup gameobject")]
        GameObject oneButtonPopup = null;
        [SerializeField][Tooltip("One button popup title text")]
        Text oneButtonTitle = null;

        private void Start()
        {
            oneButtonPopup.SetActive(false);
        }

        public void Show(string title)
        {
            oneButtonTitle.text = title;
            oneButtonPopup.SetActive(true);
			// Goes through CommonUI.Instance, so a CommonUI must have run Awake before any notice
			// is shown.
			CommonUI.Instance.OverlayLoading(false);
        }

        public void OnClose()
        {
            oneButtonPopup.SetActive(false);
        }
    }
}
