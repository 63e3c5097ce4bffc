/*
 * Loads a random Material matching the filter rules onto the Renderer on the same GameObject. It
 * assigns either the shared asset or a private copy that this component creates and later
 * destroys. The base class calls CanLoad to cache the Renderer and FinishLoadRequest to apply the
 * material. OnReleased clears it on every release or respawn, and OnDestroying removes the copy
 * when the object is destroyed. Edit-time previews swap the shared materials and restore the saved
 * array afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using ResourceManager.Rules;


namespace ResourceManager.Components
{
    /// <summary>
    /// The resource material component.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Renderer))]
    [AddComponentMenu("Bright Harbor/Resource Manager/Resource Material")]
    public sealed class ResourceMaterial : ResourceBehaviour
    {
        #region Fields

        /// <summary>
        /// When true, a copy of the loaded material is assigned, so changes to it don't affect
        /// other users of the asset.
        /// </summary>
        [Tooltip("If the material should be instantiated.")]
        [SerializeField]
        private bool instantiateMaterial;

        private Renderer renderer;
        /// <summary>
        /// The copy owned by this component; it is destroyed in OnReleased or OnDestroying.
        /// </summary>
        private Material instantiatedMaterial;
        /// <summary>
        /// Saved on the first preview call only, because previewActive blocks later calls from
        /// overwriting it.
        /// </summary>
        private Material[] previousMaterials;
        private bool previewActive = false;

        #endregion Fields


        #region Properties

        /// <summary>
        /// Gets the type of asset that this behaviour will load.
        /// </summary>
        public override Type AssetType
        {
            get { return typeof(Material); }
        }


        public override bool SupportsPreviews
        {
            get { return true; }
        }


        protected override string ResourceTypeName
        {
            get { return "material"; }
        }

        #endregion Properties


        #region Methods

        protected override void OnDestroying()
        {
            if (instantiatedMaterial != null)
            {
                UnityEngine.Object.Destroy(instantiatedMaterial);
                instantiatedMaterial = null;
            }
        }


        /// <summary>
        /// Releases externally allocated objects.
        /// </summary>
        protected override void OnReleased()
        {
            // Respawn calls Release before each load, so the Renderer is fetched again by CanLoad.
            if (renderer != null)
            {
                renderer.sharedMaterial = null;
                renderer = null;
            }

            if (instantiatedMaterial != null)
            {
                UnityEngine.Object.Destroy(instantiatedMaterial);
                instantiatedMaterial = null;
            }
        }


        protected override bool CanLoad(out string error)
        {
            if (renderer == null)
            {
                renderer = GetComponent<Renderer>();
            }

            if (renderer != null)
            {
                error = null;
                return true;
            }

            error = "There is no renderer component available.";
            return false;
        }
        
        
        protected override bool FinishLoadRequest(ResourceLoadRequest loadRequest, UnityEngine.Object loadedAsset, out UnityEngine.Object spawnedObject, out string error)
        {
            if (renderer == null)
            {
                spawnedObject = null;
                error = "There is no renderer component available.";
                return false;
            }

            Material newMaterial = loadedAsset as Material;
            
            if (newMaterial != null)
            {
                // The copy is kept for destruction and passed back as spawnedObject, so load
                // events report the copy instead of the asset.
                if (instantiateMaterial)
                {
                    newMaterial = new Material(newMaterial);
                    instantiatedMaterial = newMaterial;
                    renderer.material = newMaterial;
                    spawnedObject = newMaterial;
                }
                else
                {
                    // spawnedObject stays null here, so the base class reports the loaded asset
                    // itself.
                    renderer.sharedMaterial = newMaterial;
                    spawnedObject = null;
                }

                error = null;
                return true;
            }
            else
            {
                spawnedObject = null;
                error = string.Format("The loaded asset is not a Material. Asset type: {0}", loadedAsset.GetType().FullName);
                return false;
            }
        }


        protected override void OnSetupPreview(UnityEngine.Object previewAsset)
        {
            renderer = GetComponent<Renderer>();
            if (!previewActive)
            {
                previousMaterials = renderer.sharedMaterials;
                previewActive = true;
            }
            // Assigned as sharedMaterial, so the preview creates no material copy; a non-Material
            // asset becomes null.
            renderer.sharedMaterial = previewAsset as Material;
        }


        protected override void OnDestroyPreview()
        {
            previewActive = false;
            if (renderer != null)
            {
                // Restores the whole saved array.
                renderer.sharedMaterials = previousMaterials;
                renderer = null;
                previousMaterials = null;
            }
        }


        /// <summary>
        /// Reuses or adds the component like SpawnSprite: a new component starts its first load
        /// with Respawn(false), and an existing one reloads with Respawn(true). Outside play mode
        /// it returns null.
        /// </summary>
        public static ResourceMaterial SpawnMaterial(Renderer renderer, ResourceFilterRules rules, bool assumePreloaded = false)
        {
            if (renderer == null)
                throw new ArgumentNullException("renderer");

            if (rules == null)
                throw new ArgumentNullException("rules");

            if (!Application.isPlaying)
                return null;

            GameObject gameObject = renderer.gameObject;
            bool newComponent = false;
            ResourceMaterial resourceMaterial = gameObject.GetComponent<ResourceMaterial>();

            if (resourceMaterial == null)
            {
                resourceMaterial = gameObject.AddComponent<ResourceMaterial>();
                newComponent = true;
            }

            resourceMaterial.Rules = rules;
            resourceMaterial.AssumePreloaded = assumePreloaded;
            resourceMaterial.Respawn(!newComponent);
            return resourceMaterial;
        }

        #endregion Methods
    }
}
