using UnityEngine;
using UnityEngine.UI;

namespace Acronym
{
    /// <summary>
    /// Toggle audio button where the up and down states use different graphics.
    /// We can't use the toggle 'checked' functionality of the Toggle control, because it doesn't
    /// change the texture in the way we want, so this is a separate version of learning path's UIToggle.
    /// </summary>
    [RequireComponent(typeof(UnityEngine.UI.Image))]
    public class UIToggleAudio : UIButtonBase
    {
        [SerializeField]
        private Sprite mutedSprite;

        [SerializeField]
        private Sprite unmutedSprite;

        [SerializeField]
        private SpriteState mutedState;

        [SerializeField]
        private SpriteState unmutedState;

        private Image image;

        private Image Image
        {
            get
            {
                if (image == null)
                {
                    image = GetComponent<Image>();
                }

                return image;
            }
        }


        /// <summary>
        /// Set the audio button display when enabled.
        /// </summary>
        private void OnEnable()
        {
            UpdateDisplay();
        }

        public override void OnButtonClick()
        {
            Book.Audio.Toggle();

            UpdateDisplay();
        }

        /// <summary>
        /// Display the correct Image and SpriteState based on the audio muted state.
        /// </summary>
        private void UpdateDisplay()
        {
            Image.sprite = Book.Audio.IsMuted ? mutedSprite : unmutedSprite;

            Button.spriteState = Book.Audio.IsMuted ? mutedState : unmutedState;
        }
    }
}
