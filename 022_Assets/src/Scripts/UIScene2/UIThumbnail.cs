/*
 * Thumbnail button that shows a page's image and one-based number, and on click hides the
 * thumbnails panel and loads its page. A highlight image can be turned on and off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Acronym
{
    /// <summary>
    /// UI component for handling thumbnail button behaviour.
    /// </summary>
    public class UIThumbnail : UIButtonBase
    {
        [SerializeField]
        private Image image;

        [SerializeField]
        private Image highlight;

        [SerializeField]
        private Text pageNumber;
        /// <summary>
        /// Set only by Initialize.
        /// </summary>
        private int index;

        /// <summary>
        /// Zero based index of the page that this will link to.
        /// </summary>
        public int Index
        {
            get { return index; }
        }

        /// <summary>
        /// Hides the thumbnails panel before loading the page.
        /// </summary>
        public override void OnButtonClick()
        {
            Book.UI.ReadBookPanel.ThumbnailsPanel.Hide();
            Book.PageTurnMethod.LoadPage(index);
        }

        public void Initialize(Sprite sprite, int pageIndex)
        {
            image.sprite = sprite;
            index = pageIndex;

            // The page number text is optional.
            if (pageNumber != null)
            {
                // Shows one-based numbers, so page index 0 displays as "1".
                pageNumber.text = (pageIndex + 1).ToString();
            }
        }

        public void Highlight()
        {
            // Sets enabled only when the state changes.
            if (highlight.enabled == false)
            {
                highlight.enabled = true;
            }
        }

        public void Unhighlight()
        {
            if (highlight.enabled == true)
            {
                highlight.enabled = false;
            }
        }
    }
}
