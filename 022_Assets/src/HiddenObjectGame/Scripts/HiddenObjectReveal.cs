/*
 * Drives one hidden object from the start of its reveal to the end of its count popup. Start
 * subscribes to the object's events and calls the manager's StartObjectReveal, then plays the
 * returned sound and spawns the returned effect. When the reveal finishes, EndReveal records the
 * find, plays the count clips and spawns a popup whose end is routed back to EndCountEffect. The
 * component removes itself once both the fade and the count effect have ended.
 */
using HardCore.Unity;
using UnityEngine;

namespace Acronym.HiddenObjectGame
{
    public class HiddenObjectReveal : MonoBehaviour
    {
        private HiddenObjectManager manager;
        private HiddenObject hidden;
        private bool revealFadeComplete;
        private bool countDisplayComplete;

        /// <summary>
        /// Needs a HiddenObject on the same GameObject and HiddenObjectManager.Instance already
        /// set, since StartReveal calls the manager directly.
        /// </summary>
        private void Start() {
            manager = HiddenObjectManager.Instance;
            hidden = GetComponent<HiddenObject>();
            hidden.OnRevealFinished += RevealFinished;
            hidden.OnFadeFinished += FadeFinished;
            StartReveal();
        }

        private void Update() {
            if (revealFadeComplete && countDisplayComplete) {
                Destroy(this);
            }
        }

        /// <summary>
        /// If the component is destroyed mid-reveal, the find is still recorded so the manager's
        /// revealing set does not keep the id. EndCountEffect then reports to the manager unless
        /// the popup already did.
        /// </summary>
        private void OnDestroy() {
            hidden.OnRevealFinished -= RevealFinished;
            if (hidden.Status == HiddenObjectStatus.Reveal && manager != null) {
                manager.EndObjectReveal(hidden);
            }
            EndCountEffect();
        }

        public void StartReveal() {
            hidden.Status = HiddenObjectStatus.Reveal;
            var revealData = manager.StartObjectReveal(hidden);
            if (revealData.Sfx != null) {
                Book.Audio.PlayEffect(revealData.Sfx);
            }
            if (revealData.Vfx != null) {
                var vfx = Instantiate(revealData.Vfx);
                vfx.transform.SetParent(hidden.transform.parent, false);
                // The offset is scaled by the object's world scale: offset (0, 1, 0) with
                // lossyScale 2 places the effect 2 units above the object.
                vfx.transform.position = hidden.transform.position + Vector3.Scale(hidden.CountDisplayOffset, hidden.transform.lossyScale);
            }
        }

        public void EndReveal() {
            var revealData = manager.EndObjectReveal(hidden);
            hidden.Status = HiddenObjectStatus.Fade;
            Book.Audio.PlayEffects(revealData.Clips);

            var display = Instantiate(manager.FoundCountPrefab.gameObject);
            display.transform.SetParent(hidden.transform.parent, false);
            display.transform.position = hidden.transform.position + Vector3.Scale(hidden.CountDisplayOffset, hidden.transform.lossyScale);

            var displayText = display.GetComponent<HiddenObjectCountDisplay>();
            displayText.Set(revealData.Number, manager.Total);

            display.GetOrAddComponent<StartTweenPositionAtCurrent>();
            // OnSuicide routes the popup's end to EndCountEffect.
            var suicide = display.GetOrAddComponent<SuicideAfterTweens>();
            suicide.OnSuicide += (s) => EndCountEffect();
        }

        private void RevealFinished(HiddenObject hidden) {
            EndReveal();
        }

        public void EndFade() {
            revealFadeComplete = true;
        }

        private void FadeFinished(HiddenObject hidden) {
            EndFade();
        }

        /// <summary>
        /// The flag makes this run once even though both the popup and OnDestroy call it.
        /// </summary>
        public void EndCountEffect() {
            if (!countDisplayComplete) {
                manager.EndCountEffect();
                manager.RefreshCountDisplay();
                countDisplayComplete = true;
            }
        }
    }

    /// <summary>
    /// Sound and effect for the start of a reveal; either may be left null and is then skipped.
    /// </summary>
    [System.Serializable]
    public class HiddenObjectStartRevealData
    {
        public HardCoreAudioClip Sfx;
        public GameObject Vfx;
    }
}
