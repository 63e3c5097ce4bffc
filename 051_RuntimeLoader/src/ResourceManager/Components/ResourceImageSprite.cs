/*
 * Loads a random Sprite matching the filter rules onto the Image on the same GameObject and
 * applies the serialized display settings to it. The base class drives loading: CanLoad finds and
 * caches the Image, FinishLoadRequest assigns the sprite, and OnReleased clears it on every
 * release or respawn. Edit-time previews save the Image's settings once, show the preview through
 * overrideSprite, and restore the settings afterwards. The static SpawnSprite helpers attach or
 * create the component and start a load, but only in play mode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using ResourceManager.Rules;


namespace ResourceManager.Components
{
    /// <summary>
    /// The resource sprite component.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Image))]
    [AddComponentMenu("Bright Harbor/Resource Manager/Resource Image Sprite")]
    public sealed class ResourceImageSprite : ResourceBehaviour
    {
        #region Fields

        /// <summary>
        /// Copied onto the Image together with the fields below, both after a successful load and
        /// while a preview is shown.
        /// </summary>
        [Tooltip("The image sprite type.")]
        [SerializeField]
        private Image.Type imageType = Image.Type.Simple;

        [Tooltip("If the aspect ratio of the sprite should be preserved.")]
        [SerializeField]
        private bool preserveAspect;

        [Tooltip("If the center should be filled.")]
        [SerializeField]
        private bool fillCenter = true;

        [Tooltip("The fill method.")]
        [SerializeField]
        private Image.FillMethod fillMethod = Image.FillMethod.Radial360;

        [Tooltip("The origin point of the fill process.")]
        [SerializeField]
        private int fillOrigin;

        [Tooltip("The fill amount.")]
        [Range(0, 1)]
        [SerializeField]
        private float fillAmount = 1;

        [Tooltip("If the image should be filled clockwise (true) or counter-clockwise (false).")]
        [SerializeField]
        private bool fillClockwise = true;

        /// <summary>
        /// Set by CanLoad or OnSetupPreview and cleared again on release and preview teardown, so
        /// the next load looks the Image up afresh.
        /// </summary>
        private Image image;
        /// <summary>
        /// These previous* fields hold the Image's state from before the first preview, so
        /// OnDestroyPreview can put the display settings back.
        /// </summary>
        private Sprite previousSprite;
        private Image.Type previousImageType;
        private bool previousPreserveAspect;
        private bool previousFillCenter;
        private Image.FillMethod previousFillMethod;
        private int previousFillOrigin;
        private float previousFillAmount;
        private bool previousFillClockwise;
        /// <summary>
        /// Stays true until OnDestroyPreview, so repeated preview calls don't overwrite the saved
        /// settings with preview values.
        /// </summary>
        private bool previewActive = false;

        #endregion Fields


        #region Properties

        /// <summary>
        /// Gets the type of asset that this behaviour will load.
        /// </summary>
        public override Type AssetType
        {
            get { return typeof(Sprite); }
        }


        public override bool SupportsPreviews
        {
            get { return true; }
        }


        protected override string ResourceTypeName
        {
            get { return "sprite"; }
        }

        #endregion Properties


        #region Methods

        /// <summary>
        /// The the image requires updating.
        /// </summary>
        private static void ForceImageUpdate(Image image)
        {
            // Marks the Image's layout, vertices and material dirty so it rebuilds with the
            // changed settings.
            image.SetAllDirty();
        }


        /// <summary>
        /// Releases externally allocated objects.
        /// </summary>
        protected override void OnReleased()
        {
            // Respawn calls Release before each load, so dropping the cache here makes CanLoad
            // fetch the Image again.
            if (image != null)
            {
                image.sprite = null;
                image = null;
            }
        }


        protected override bool CanLoad(out string error)
        {
            // A missing Image makes the base LoadRoutine report a failed load and log this error.
            if (image == null)
            {
                image = GetComponent<Image>();
            }

            if (image != null)
            {
                error = null;
                return true;
            }

            error = "There is no image UI component available.";
            return false;
        }


        protected override bool FinishLoadRequest(ResourceLoadRequest loadRequest, UnityEngine.Object loadedAsset, out UnityEngine.Object spawnedObject, out string error)
        {
            // Nothing new is created, so the base class reports the loaded sprite asset itself as
            // the spawned object.
            spawnedObject = null;

            if (image == null)
            {
                error = "There is no image UI component available.";
                return false;
            }

            Sprite newSprite = loadedAsset as Sprite;
            
            if (newSprite != null)
            {
                image.sprite = newSprite;
                image.type = imageType;
                image.preserveAspect = preserveAspect;
                image.fillCenter = fillCenter;
                image.fillMethod = fillMethod;
                image.fillOrigin = fillOrigin;
                image.fillAmount = fillAmount;
                image.fillClockwise = fillClockwise;

                error = null;
                return true;
            }
            else
            {
                error = string.Format("The loaded asset is not a Sprite. Asset type: {0}", loadedAsset.GetType().FullName);
                return false;
            }
        }


        protected override void OnSetupPreview(UnityEngine.Object previewAsset)
        {
            // Looked up on every call because OnReleased or OnDestroyPreview may have cleared the
            // cached Image.
            image = GetComponent<Image>();
            if (!previewActive)
            {
                previousSprite = image.sprite;
                previousImageType = image.type;
                previousPreserveAspect = image.preserveAspect;
                previousFillCenter = image.fillCenter;
                previousFillMethod = image.fillMethod;
                previousFillOrigin = image.fillOrigin;
                previousFillAmount = image.fillAmount;
                previousFillClockwise = image.fillClockwise;
                previewActive = true;
            }

            // overrideSprite is drawn instead of sprite, so the preview leaves the assigned sprite
            // untouched; a non-Sprite preview asset becomes null.
            image.overrideSprite = previewAsset as Sprite;
            image.type = imageType;
            image.preserveAspect = preserveAspect;
            image.fillCenter = fillCenter;
            image.fillMethod = fillMethod;
            image.fillOrigin = fillOrigin;
            image.fillAmount = fillAmount;
            image.fillClockwise = fillClockwise;
            ForceImageUpdate(image);
        }


        protected override void OnDestroyPreview()
        {
            previewActive = false;
            if (image != null)
            {
                image.overrideSprite = null;
                image.type = previousImageType;
                image.preserveAspect = previousPreserveAspect;
                image.fillCenter = previousFillCenter;
                image.fillMethod = previousFillMethod;
                image.fillOrigin = previousFillOrigin;
                image.fillAmount = previousFillAmount;
                image.fillClockwise = previousFillClockwise;
                ForceImageUpdate(image);

                image = null;
                previousSprite = null;
            }
        }


        /// <summary>
        /// Reuses this component on the Image's GameObject or adds one. A new one is still released
        /// with no routine, so Respawn(false) starts it and its later Start does nothing. An
        /// existing one gets Respawn(true), which drops its sprite and reloads with the new rules.
        /// If the object is inactive, Respawn only logs a warning.
        /// </summary>
        public static ResourceImageSprite SpawnSprite(Image image, ResourceFilterRules rules, bool assumePreloaded = false)
        {
            if (image == null)
                throw new ArgumentNullException("image");

            if (rules == null)
                throw new ArgumentNullException("rules");

            if (!Application.isPlaying)
                return null;

            bool newComponent = false;
            GameObject gameObject = image.gameObject;
            ResourceImageSprite resourceImageSprite = gameObject.GetComponent<ResourceImageSprite>();

            if (resourceImageSprite == null)
            {
                resourceImageSprite = gameObject.AddComponent<ResourceImageSprite>();
                newComponent = true;
            }

            resourceImageSprite.Rules = rules;
            resourceImageSprite.AssumePreloaded = assumePreloaded;
            resourceImageSprite.Respawn(!newComponent);
            return resourceImageSprite;
        }


        /// <summary>
        /// Creates a GameObject with an Image and this component under parent and resets its local
        /// transform to the parent's origin. The first load then starts.
        /// </summary>
        public static ResourceImageSprite SpawnSprite(string name, ResourceFilterRules rules, Transform parent, bool assumePreloaded = false)
        {
            if (name == null)
                throw new ArgumentNullException("name");

            if (name.Length == 0)
                throw new ArgumentException("The name cannot be empty.", "name");

            if (rules == null)
                throw new ArgumentNullException("rules");

            if (!Application.isPlaying)
                return null;

            GameObject gameObject = new GameObject(name, typeof(Image), typeof(ResourceImageSprite));
            Transform tr = gameObject.transform;
            tr.SetParent(parent);
            tr.localPosition = Vector3.zero;
            tr.localRotation = Quaternion.identity;
            tr.localScale = Vector3.one;

            ResourceImageSprite resourceImageSprite = gameObject.GetComponent<ResourceImageSprite>();
            resourceImageSprite.Rules = rules;
            resourceImageSprite.AssumePreloaded = assumePreloaded;
            resourceImageSprite.Respawn(false);
            return resourceImageSprite;
        }

        #endregion Methods
    }
}
