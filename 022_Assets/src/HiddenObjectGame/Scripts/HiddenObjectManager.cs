/*
 * Tracks which hidden objects in the loaded book are being revealed or have been found, and drives
 * an on-screen found-count display. A single instance, reachable through Instance, takes Total
 * from the BookLoader's asset. StartObjectReveal, EndObjectReveal and EndCountEffect are called in
 * that order for each object, moving its id from the reveal set to the found set. They choose
 * reveal data and count-up clips, schedule count refreshes, and show or fade the count display
 * with tweens whose group field selects how each one plays.
 */
using HardCore.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Acronym.HiddenObjectGame
{
    public class HiddenObjectManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake; later instances destroy their own component and leave this
        /// unchanged.
        /// </summary>
        private static HiddenObjectManager sInstance;
        public static HiddenObjectManager Instance { get { return sInstance; } }

        [SerializeField]
        private HiddenObjectStartRevealData Reveal;
        [SerializeField]
        private HiddenObjectStartRevealData RevealLast;
        public HardCoreAudioClip FoundAllClip;
        [SerializeField]
        private List<HardCoreAudioClip> CountUpClips = new List<HardCoreAudioClip>();
        public HiddenObjectCountDisplay FoundCountPrefab;
        public HiddenObjectFoundStyle FoundStyle;

        /// <summary>
        /// Falls back to 0 while no BookLoader exists or its asset has not loaded, which keeps the
        /// display hidden in the On state.
        /// </summary>
        public int Total {
            get {
                return bookLoader != null && bookLoader.BookAsset != null ? bookLoader.BookAsset.HiddenObjectCount : 0;
            }
        }

        public HiddenObjectCountDisplay CurrentCountDisplay;
        public HiddenObjectCountDisplayRefresh CountDisplayRefresh;
        [Range(0, 5)]
        public float CountDisplayRefreshDelay = 1;
        public HiddenObjectCountDisplayStyle CountDisplayStyle;
        [SerializeField]
        [HideInInspector]
        [Range(0, 10)]
        public float CountDisplayFadeIn = 0.5f;
        [SerializeField]
        [HideInInspector]
        [Range(0, 10)]
        public float CountDisplayFadeDelay = 3;
        [SerializeField]
        [HideInInspector]
        [Range(0, 10)]
        public float CountDisplayFadeOut = 3;

        /// <summary>
        /// These values are matched against each tween's group field: group 0 fades in and out,
        /// group 1 plays only when showing, and group 2 plays only when hiding.
        /// </summary>
        private const int DisplayGroupBoth = 0;
        private const int DisplayGroupShow = 1;
        private const int DisplayGroupHide = 2;

        private BookLoader bookLoader;
        private bool countDisplayInitialized;

        /// <summary>
        /// Ids whose reveal has started but not ended; they count toward the total when choosing
        /// the last-object reveal data.
        /// </summary>
        private HashSet<HiddenObjectId> revealObjectIds = new HashSet<HiddenObjectId>();
        private HashSet<HiddenObjectId> foundObjectIds = new HashSet<HiddenObjectId>();

        /// <summary>
        /// Null until the first assignment after initialization, and read as Off until then.
        /// </summary>
        private HiddenObjectDisplayState? __displayState;
        public HiddenObjectDisplayState DisplayState {
            get {
                return __displayState.HasValue ? __displayState.Value : HiddenObjectDisplayState.Off;
            }
            private set {
                // Assignments are dropped until InitializeCountDisplay has waited for the book
                // asset, so a reveal before that leaves the display untouched.
                if (!countDisplayInitialized) {
                    return;
                }
                if (CountDisplayStyle == HiddenObjectCountDisplayStyle.AlwaysOn) {
                    value = HiddenObjectDisplayState.On;
                }
                __displayState = value;
                switch (DisplayState) {
                    case HiddenObjectDisplayState.Off:
                        CurrentCountDisplay.gameObject.SetActive(false);
                        break;
                    case HiddenObjectDisplayState.On:
                        if (Total > 0) {
                            CurrentCountDisplay.gameObject.SetActive(true);
                            TweenBase[] tweens = CurrentCountDisplay.GetComponents<TweenBase>();
                            foreach (var tween in tweens) {
                                switch (tween.group) {
                                    case DisplayGroupBoth:
                                        var canvasAlphaTween = tween as RectTweenCanvasGroupAlpha;
                                        if (canvasAlphaTween != null) {
                                            // Setting NormalizedTime from the current alpha makes
                                            // the fade start from the visible level, so
                                            // interrupting a fade-out does not snap back to
                                            // transparent.
                                            canvasAlphaTween.duration = CountDisplayFadeIn;
                                            canvasAlphaTween.NormalizedTime = Mathf.InverseLerp(canvasAlphaTween.from, canvasAlphaTween.to, canvasAlphaTween.Value);
                                        }
                                        tween.PlayForward();
                                        break;
                                    case DisplayGroupShow:
                                        tween.PlayForward();
                                        break;
                                    // Hide-only tweens are disabled so they cannot fight the show
                                    // tweens.
                                    default:
                                        tween.enabled = false;
                                        break;
                                }
                            }
                        } else {
                            CurrentCountDisplay.gameObject.SetActive(false);
                        }
                        break;
                }
            }
        }

        private Coroutine fadeCountDisplayCoroutine;

        private void Awake() {
            if (sInstance == null) {
                sInstance = this;
                bookLoader = FindObjectOfType<BookLoader>();
            } else {
                Debug.LogErrorFormat("Already an instance of {0} on {1} '{2}'!", GetType().FullName, typeof(GameObject).Name, sInstance.name);
                // Only this component is destroyed, not its GameObject.
                Destroy(this);
            }
        }

        private void Start() {
            StartCoroutine(InitializeCountDisplay());
        }

        /// <summary>
        /// If CurrentCountDisplay is null, countDisplayInitialized never becomes true, so every
        /// later DisplayState assignment is ignored.
        /// </summary>
        private IEnumerator InitializeCountDisplay() {
            if (CurrentCountDisplay != null) {
                CurrentCountDisplay.gameObject.SetActive(false);
                // This waits only while a BookLoader exists; with no loader, initialization
                // finishes on the first frame and Total stays 0.
                while (bookLoader != null && bookLoader.BookAsset == null) {
                    yield return new WaitForEndOfFrame();
                }
                countDisplayInitialized = true;
                // This goes through the setter, so with AlwaysOn the display is switched on here
                // instead of off.
                DisplayState = HiddenObjectDisplayState.Off;
                RefreshCountDisplay();
            }
        }

        /// <summary>
        /// Used only with the OnWhenFoundThenFade style; StartObjectReveal and CancelCountDisplay
        /// stop it through fadeCountDisplayCoroutine.
        /// </summary>
        private IEnumerator FadeCountDisplayAfterDelay() {
            yield return new WaitForSeconds(CountDisplayFadeDelay);
            if (CurrentCountDisplay != null) {
                
                List<TweenBase> tweens = new List<TweenBase>();
                var comps = CurrentCountDisplay.GetComponents<TweenBase>();
                foreach (var tween in comps) {
                    switch (tween.group) {
                        case DisplayGroupBoth:
                            var canvasAlphaTween = tween as RectTweenCanvasGroupAlpha;
                            if (canvasAlphaTween != null) {
                                // The alpha tween is reversed with the fade-out duration, starting
                                // from its current alpha, while group 2 tweens play forward.
                                canvasAlphaTween.duration = CountDisplayFadeOut;
                                canvasAlphaTween.NormalizedTime = Mathf.InverseLerp(canvasAlphaTween.from, canvasAlphaTween.to, canvasAlphaTween.Value);
                            }
                            tween.PlayReverse();
                            tweens.Add(tween);
                            break;
                        case DisplayGroupHide:
                            tween.PlayForward();
                            tweens.Add(tween);
                            break;
                        default:
                            tween.enabled = false;
                            break;
                    }
                }

                // WaitWhile(HasActiveTweens)
                while (tweens.Any(t => {
                    switch (t.Direction) {
                        case TweenBase.TweenDirection.Forward: return t.NormalizedTime < 0.99f;
                        case TweenBase.TweenDirection.Reverse: return t.NormalizedTime > 0.01f;
                        default: return false;
                    }
                })) {
                    yield return new WaitForEndOfFrame();
                }
            }

            DisplayState = HiddenObjectDisplayState.Off;
            fadeCountDisplayCoroutine = null;
        }

        /// <summary>
        /// Restores the Found status on an object whose id was recorded earlier, for example one
        /// that is shown again.
        /// </summary>
        public void ObjectAppears(HiddenObject hidden) {
            if (foundObjectIds.Contains(hidden.Id)) {
                hidden.Status = HiddenObjectStatus.Found;
            }
        }

        public void CancelCountDisplay() {
            if (fadeCountDisplayCoroutine != null) {
                StopCoroutine(fadeCountDisplayCoroutine);
                fadeCountDisplayCoroutine = null;
            }
            DisplayState = HiddenObjectDisplayState.Off;
        }

        /// <summary>
        /// Showing the count and stopping a pending fade keeps a fade started by the previous
        /// object from hiding the display during this reveal.
        /// </summary>
        public HiddenObjectStartRevealData StartObjectReveal(HiddenObject hidden) {
            DisplayState = HiddenObjectDisplayState.On;
            if (fadeCountDisplayCoroutine != null) {
                StopCoroutine(fadeCountDisplayCoroutine);
                fadeCountDisplayCoroutine = null;
            }
            
            revealObjectIds.Add(hidden.Id);
            // Objects still revealing count as found. For example, with Total 5, 3 found and this
            // one revealing, the count is 4, so Reveal is returned; when the fifth starts, the
            // count is 5 and RevealLast is returned.
            int count = revealObjectIds.Count + foundObjectIds.Count;
            return count < Total ? Reveal : RevealLast;
        }

        public HiddenObjectEndRevealData EndObjectReveal(HiddenObject hidden) {
            // Invoke calls by method name, so renaming RefreshCountDisplay silently stops these
            // refreshes. A refresh setting of 0 refreshes here and again in EndCountEffect.
            if (CountDisplayRefresh <= 0) Invoke("RefreshCountDisplay", CountDisplayRefreshDelay);
            revealObjectIds.Remove(hidden.Id);

            // A duplicate id leaves the found count unchanged, so it only logs a warning.
            if (!foundObjectIds.Add(hidden.Id)) {
                Debug.LogWarningFormat("{0} '{1}' with Id '{2}' was already found!", typeof(HiddenObject).Name, hidden.name, hidden.Id);
            }

            // The clip index is count minus 1: the third find plays CountUpClips[2], and reaching
            // Total also adds FoundAllClip.
            int count = foundObjectIds.Count;
            try {
                if (count >= Total) {
                    return new HiddenObjectEndRevealData(count, new HardCoreAudioClip[] { CountUpClips[count - 1], FoundAllClip });
                } else {
                    return new HiddenObjectEndRevealData(count, new HardCoreAudioClip[] { CountUpClips[count - 1] });
                }
            } catch (ArgumentOutOfRangeException) {
                Debug.LogErrorFormat("Unable to find CountUp clip for number '{0}'!", count - 1);
                return new HiddenObjectEndRevealData(count, new HardCoreAudioClip[] { CountUpClips.FirstOrDefault() });
            }
        }

        /// <summary>
        /// Call this after the count-up effect ends; refresh settings 0 and 1 refresh here, and
        /// higher values refresh neither here nor in EndObjectReveal.
        /// </summary>
        public void EndCountEffect() {
            if ((int)CountDisplayRefresh <= 1) Invoke("RefreshCountDisplay", CountDisplayRefreshDelay);
            if (CountDisplayStyle == HiddenObjectCountDisplayStyle.OnWhenFoundThenFade) {
                fadeCountDisplayCoroutine = StartCoroutine(FadeCountDisplayAfterDelay());
            }
        }

        /// <summary>
        /// Public and parameterless so that Invoke can call it by name; it shows the number of
        /// found objects against Total.
        /// </summary>
        public void RefreshCountDisplay() {
            if (CurrentCountDisplay != null) {
                CurrentCountDisplay.Set(foundObjectIds.Count, Total);
            }
        }

        public enum HiddenObjectDisplayState
        {
            Off,
            On
        }
    }
}
