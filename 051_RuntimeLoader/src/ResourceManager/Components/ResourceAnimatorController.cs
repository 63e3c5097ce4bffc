/*
 * Loads a RuntimeAnimatorController through the ResourceBehaviour machinery and assigns it to an
 * Animator on this object or its children. CanLoad finds and caches the Animator,
 * FinishLoadRequest hands it the loaded controller, and OnReleased clears both the controller and
 * the cache. SpawnController attaches or reuses the component on an Animator found under a given
 * parent, sets its rules and then respawns it.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using ResourceManager.Rules;


namespace ResourceManager.Components
{
    /// <summary>
    /// The resource animator controller behaviour.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Animator))]
    [AddComponentMenu("Bright Harbor/Resource Manager/Resource Animator Controller")]
    public sealed class ResourceAnimatorController : ResourceBehaviour
    {
        #region Fields

        /// <summary>
        /// Cached Animator that receives the controller; CanLoad fills it lazily and OnReleased
        /// clears it, so the next CanLoad after a release searches again.
        /// </summary>
        private Animator animator;

        #endregion Fields


        #region Properties

        public override Type AssetType
        {
            get { return typeof(RuntimeAnimatorController); }
        }


        protected override string ResourceTypeName
        {
            get { return "animation controller"; }
        }

        #endregion Properties


        #region Methods

        /// <summary>
        /// Leaves the Animator with no controller until a later load assigns one.
        /// </summary>
        protected override void OnReleased()
        {
            if (animator != null)
            {
                animator.runtimeAnimatorController = null;
                animator = null;
            }
        }


        /// <summary>
        /// Reports failure with a message instead of throwing when no Animator is found.
        /// </summary>
        protected override bool CanLoad(out string error)
        {
            if (animator == null)
            {
                animator = GetComponentInChildren<Animator>();
            }

            if (animator != null)
            {
                error = null;
                return true;
            }

            error = "There is no animator component available.";
            return false;
        }


        /// <summary>
        /// Never creates a new object, so spawnedObject is always null; success means the asset
        /// went to the cached Animator.
        /// </summary>
        protected override bool FinishLoadRequest(ResourceLoadRequest loadRequest, UnityEngine.Object loadedAsset, out UnityEngine.Object spawnedObject, out string error)
        {
            spawnedObject = null;

            if (animator == null)
            {
                error = "There is no animator component available.";
                return false;
            }

            RuntimeAnimatorController newAnimatorController = loadedAsset as RuntimeAnimatorController;

            if (newAnimatorController != null)
            {
                animator.runtimeAnimatorController = newAnimatorController;
                error = null;
                return true;
            }
            else
            {
                error = string.Format("The loaded asset is not a RuntimeAnimatorController. Asset type: {0}", loadedAsset.GetType().FullName);
                return false;
            }
        }


        /// <summary>
        /// The argument checks run before the play-mode check, so null arguments throw even in edit
        /// mode, where the method otherwise returns null.
        /// </summary>
        public static ResourceAnimatorController SpawnController(ResourceFilterRules rules, Transform parent, bool assumePreloaded = false)
        {
            if (rules == null)
                throw new ArgumentNullException("rules");

            if (parent == null)
                throw new ArgumentNullException("parent");

            if (!Application.isPlaying)
                return null;

            Animator anim = parent.GetComponentInChildren<Animator>();

            if (anim == null)
            {
                Debug.LogError("Unable to find an animator on the parent to spawn an animation controller.", parent);
                return null;
            }

            // The component goes on the Animator's own GameObject, which may be a child of parent
            // rather than parent itself; an existing component there is reused.
            GameObject gameObject = anim.gameObject;
            bool newComponent = false;
            ResourceAnimatorController resourceAnimatorController = gameObject.GetComponent<ResourceAnimatorController>();

            if (resourceAnimatorController == null)
            {
                resourceAnimatorController = gameObject.AddComponent<ResourceAnimatorController>();
                newComponent = true;
            }

            resourceAnimatorController.Rules = rules;
            resourceAnimatorController.AssumePreloaded = assumePreloaded;
            // Respawn gets false for a freshly added component and true for a reused one, and runs
            // after the new rules and preload flag are set.
            resourceAnimatorController.Respawn(!newComponent);
            return resourceAnimatorController;
        }

        #endregion Methods
    }
}
