/*
 * Extends the Unity UI Button so clicks also play the shared click sound unless playSound is off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ApplicationUI
{
    public class ButtonSound : Button
    {
        [SerializeField]
        private bool playSound = true;

        public override void OnPointerClick(PointerEventData eventData)
        {
            // Base handling runs first, so onClick listeners fire before the sound is requested.
            base.OnPointerClick(eventData);

            if (playSound)
            {
                ButtonSoundOn();
            }
        }

        private void ButtonSoundOn()
        {
            if (playSound)
            {
                CommonUI.Instance.ButtonSound();
            }
        }
    }
}
