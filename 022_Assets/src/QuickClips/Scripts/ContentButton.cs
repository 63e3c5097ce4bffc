/*
 * Fills a clip's button from a Content (title, picture, key cost, lock mark) and answers its
 * click. A locked content first goes through ContentDataBase.BuyContent, the button and key labels
 * are refreshed, and ListenManager plays the content only once it is no longer locked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace QuickClips
{
    public class ContentButton : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private Text titleText;
        [SerializeField] private Image clipImage;
        [SerializeField] private Text keyText;
        [SerializeField] private GameObject lockObject;

        private Content content;

        /// <summary>
        /// Must run before the first click, since OnPointerClick reads the stored content.
        /// </summary>
        public void SetContentButton(Content content)
        {
            this.content = content;
            titleText.text = content.TitleName;
            clipImage.sprite = content.ClipImage;
            keyText.text = content.Keys.ToString();
            lockObject.SetActive(content.State == Helper.ContentState.LOCKED);
        }

        //A locked content is bought with one key a click, and plays once it is unlocked
        public void OnPointerClick(PointerEventData eventData)
        {
            if (content.State == Helper.ContentState.LOCKED)
            {
                bool unlocked = ContentDataBase.BuyContent(content);
                // Refreshes whether or not the buy worked, so the lock mark shows the state
                // BuyContent left.
                SetContentButton(content);
                FindObjectOfType<KeyManager>().SetKeyTexts();
                if (!unlocked) return;
            }

            FindObjectOfType<ListenManager>().PlayContent(content);
        }
    }
}
