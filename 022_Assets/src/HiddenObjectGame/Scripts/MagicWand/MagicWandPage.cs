/*
 * Holds per-page settings for the wand and exposes them read-only: stamp material and texture
 * overrides, an optional stamp color and scale, a touch-effect prefab, an action-text object and
 * an intro clip. The color and scale are reported only when their override flags are set and are
 * null otherwise. Awake hides the action text, and Start raises an override color that is too
 * transparent up to MinStampAlpha.
 */
using HardCore.Unity;
using UnityEngine;

namespace Acronym.MagicWand
{
    public class MagicWandPage : MonoBehaviour
    {
        /// <summary>
        /// Lowest alpha an override stamp color may keep.
        /// </summary>
        public const float MinStampAlpha = 0.25f;

        [SerializeField]
        private Material pageStampMaterialOverride;
        [SerializeField]
        private Texture2D pageStampTextureOverride;
        [SerializeField]
        private bool pageSetStampColorOverride;
        [SerializeField]
        private Color pageStampColorOverride = Color.white;
        [SerializeField][Range(0.1f, 10f)]
        private float pageStampScaleOverride = 1f;
        [SerializeField]
        private bool pageSetStampScaleOverride;
        [SerializeField]
        private GameObject pageTouchEffect;
        [SerializeField]
        private GameObject pageActionText;
        [SerializeField]
        private HardCoreAudioClip introClip;

        public Material StampMaterial {
            get {
                return pageStampMaterialOverride;
            }
        }

        public Texture2D StampTexture {
            get {
                return pageStampTextureOverride;
            }
        }

        /// <summary>
        /// Null unless the color override flag is set, so callers can tell "no override" apart from
        /// a white override.
        /// </summary>
        public Color? StampColor {
            get {
                return (pageSetStampColorOverride ? pageStampColorOverride : (Color?)null);
            }
        }

        /// <summary>
        /// Null unless pageSetStampScaleOverride is set; the inspector limits the scale to 0.1 to
        /// 10.
        /// </summary>
        public float? StampScale {
            get {
                return (pageSetStampScaleOverride ? pageStampScaleOverride : (float?)null);
            }
        }

        public GameObject TouchEffect {
            get {
                return pageTouchEffect;
            }
        }

        /// <summary>
        /// Raises the override alpha to at least MinStampAlpha, so 0.1 becomes 0.25 and 0.6 stays.
        /// It does nothing without the override flag.
        /// </summary>
        public void ClampColorAlpha() {
            if (pageSetStampColorOverride) {
                pageStampColorOverride.a = Mathf.Max(pageStampColorOverride.a, MinStampAlpha);
            }
        }

        public GameObject ActionText {
            get {
                return pageActionText;
            }
        }

        public HardCoreAudioClip IntroClip {
            get {
                return introClip;
            }
        }

        /// <summary>
        /// The action text starts hidden; MagicWandRenderer shows it while the renderer is enabled.
        /// </summary>
        private void Awake() {
            if (pageActionText != null) {
                pageActionText.SetActive(false);
            }
        }

        private void Start() {
            // Warns at startup and clamps an override color whose alpha is below MinStampAlpha.
            if (pageSetStampColorOverride && pageStampColorOverride.a < MinStampAlpha) {
                Debug.LogWarningFormat("{0} '{1}': PageWandColor is transparent (alpha={2:0.000})!", GetType().Name, name, pageStampColorOverride.a);
                ClampColorAlpha();
            }
        }
    }
}
