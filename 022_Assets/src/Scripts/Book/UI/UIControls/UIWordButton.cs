/*
 * Transparent button placed over a word of a book text that passes its clicks to that text, but
 * only in read-to-me mode.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Acronym
{
    [RequireComponent(typeof(Button), typeof(Image))]
    public class UIWordButton : MonoBehaviour
    {
        private RectTransform rectTransform;

        public RectTransform RectTransform
        {
            get
            {
                if (rectTransform == null)
                {
                    rectTransform = GetComponent<RectTransform>();
                }

                return rectTransform;

            }
        }

        private BookText parentText;

        private Button button;
        private Image image;

        /// <summary>
        /// Call once before use: the click listener and the parent text are set only here.
        /// </summary>
        public void Initialize(BookText text)
        {
            parentText = text;

            button = GetComponent<Button>();
            // Each call adds another listener, so calling Initialize twice makes a click reach the
            // text twice.
            button.onClick.AddListener(OnButtonClick);

            image = GetComponent<Image>();

            // White with zero alpha makes the image invisible while the button still takes clicks.
            Color color = Color.white;
            color.a = 0;
            image.color = color;
        }

        private void OnButtonClick()
        {
            // Clicks in any other read mode are ignored.
            if (Book.Mode == Book.ReadMode.ReadToMe)
            {
                parentText.OnTextButtonClicked(this);
            }
        }
    }
}
