using Audio;
using UnityEngine;

namespace LearningPath
{

    /// <summary>
    /// Class for handling button animations and effects.
    /// </summary>
    public class ButtonEffect : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("This particle system is played when the button is active.")]
        private ParticleSystem behindEffect;
        [SerializeField]
        [Tooltip("This particle system is played when the button is clicked.")]
        private ParticleSystem clickEffect;

        [SerializeField]
        [Tooltip("This audioClip will play with clickEffect.")]
        private AudioClip clickSound;

        private AudioMaster audioMaster;

        private const string audioMasterChannel = "Master";
        private Vector3 nextPosition;

        /// <summary>
        /// Called when button is pressed.
        /// Sets behind effect position.
        /// Plays effect of click unless button is locked.
        /// </summary>
        /// <param name="button">The pressed button.</param>
        public void OnButtonClick(ILearningPathButton button)
        {
            MonoBehaviour buttonSource = button as MonoBehaviour;
            if (buttonSource != null)
            {
                Transform buttonTransform = buttonSource.transform;
                nextPosition = new Vector3(buttonTransform.position.x, buttonTransform.position.y - 0.1f, buttonTransform.position.z);

                if (clickEffect != null && button.ButtonState != ButtonState.Locked)
                {
                    clickEffect.transform.position = new Vector3(buttonTransform.position.x, buttonTransform.position.y + 0.1f, buttonTransform.position.z);
                    ShowClickEffect();
                }
            }
        }

        /// <summary>
        /// Play the behind effect at cached position.
        /// </summary>
        public void ShowBehindEffect()
        {
            if (behindEffect == null) { return; }
            behindEffect.transform.position = nextPosition;
            behindEffect.Play();
        }

        /// <summary>
        /// Stop the behind effect.
        /// </summary>
        public void HideBehindEffect()
        {
            if (behindEffect == null) { return; }
            behindEffect.Stop();
        }

        /// <summary>
        /// Play effect and sound of particle click.
        /// </summary>
        private void ShowClickEffect()
        {
            if (clickEffect == null) { return; }
            clickEffect.Play();
            PlayClickSound();
        }
        /// <summary>
        /// Play the sound associated with click effect.
        /// </summary>
        private void PlayClickSound()
        {
            if (audioMaster == null) { audioMaster = AudioMaster.GetAudioMaster(); }
            if (clickSound == null || audioMaster == null) { return; }
            audioMaster.PlayAudioClip(clickSound, audioMasterChannel, false, 0f, false);
        }
    }
}
