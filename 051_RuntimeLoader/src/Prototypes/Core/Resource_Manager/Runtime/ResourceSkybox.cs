/*
 * Drives a Skybox component's material from the resource manager's load and preview flow. CanLoad
 * finds and caches the Skybox, FinishLoadRequest assigns the loaded Material to it in place
 * instead of spawning an object, and OnReleased clears it. Previews swap in a temporary material
 * and remember the one they replaced, so OnDestroyPreview can put it back. SpawnSkybox attaches or
 * reuses this component on a given transform, then sets the rules and triggers a respawn.
 */
using System;
using ResourceManager.Rules;
using UnityEngine;

namespace ResourceManager.Components
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Skybox))]
    [AddComponentMenu("Driftwood Games/Resource Manager/Resource Skybox")]
    public sealed class ResourceSkybox : ResourceBehaviour
    {
        private Skybox skybox;
        private Material previousMaterial;
        /// <summary>
        /// Set by the first OnSetupPreview and cleared by OnDestroyPreview, so a second preview in
        /// a row does not overwrite previousMaterial with the first preview's material.
        /// </summary>
        private bool previewActive = false;

        public override Type AssetType
        {
            get
            {
                return typeof(Material);
            }
        }

        public override bool SupportsPreviews
        {
            get
            {
                return true;
            }
        }

        protected override string ResourceTypeName
        {
            get
            {
                return "skybox";
            }
        }

        protected override void OnReleased()
        {
            if (skybox != null)
            {
                skybox.material = null;
                skybox = null;
            }
        }

        protected override bool CanLoad(out string error)
        {
            // The Skybox is looked up lazily because OnReleased and OnDestroyPreview drop the
            // cached reference, and the next load has to find it again here.
            if (skybox == null)
            {
                skybox = GetComponent<Skybox>();
            }

            if (skybox != null)
            {
                error = null;
                return true;
            }
            error = "There is no skybox component available.";
            return false;
        }

        protected override bool FinishLoadRequest(ResourceLoadRequest loadRequest, UnityEngine.Object loadedAsset, out UnityEngine.Object spawnedObject, out string error)
        {
            // The material goes onto the existing Skybox, so no spawned object is reported.
            spawnedObject = null;
            if (skybox == null)
            {
                error = "There is no skybox component available.";
                return false;
            }

            Material material = loadedAsset as Material;

            if (material != null)
            {
                skybox.material = material;
                error = null;
                return true;
            }
            else
            {
                error = string.Format("The loaded asset is not a Material. Asset type: {0}", loadedAsset.GetType().FullName);
                return false;
            }
        }

        protected override void OnSetupPreview(UnityEngine.Object previewAsset)
        {
            // Looked up on every call because OnDestroyPreview clears the cached reference.
            skybox = GetComponent<Skybox>();
            if (!previewActive)
            {
                previousMaterial = skybox.material;
                previewActive = true;
            }
            // A preview asset that is not a Material leaves the skybox with no material until the
            // preview ends.
            skybox.material = previewAsset as Material;
        }

        protected override void OnDestroyPreview()
        {
            previewActive = false;
            if (skybox != null)
            {
                skybox.material = previousMaterial;
                skybox = null;
                previousMaterial = null;
            }
        }

        public static ResourceSkybox SpawnSkybox(Transform parent, ResourceFilterRules rules, bool assumePreloaded = false)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }
            if (rules == null)
            {
                throw new ArgumentNullException("rules");
            }

            // Arguments are checked first, so null inputs throw in any mode. Outside play mode
            // nothing is added and null is returned.
            if (!Application.isPlaying)
            {
                return null;
            }

            bool newComponent = false;
            ResourceSkybox resourceSkybox = parent.GetComponent<ResourceSkybox>();

            if (resourceSkybox == null)
            {
                // RequireComponent on this class makes Unity add a Skybox alongside it when the
                // object lacks one.
                resourceSkybox = parent.gameObject.AddComponent<ResourceSkybox>();
                newComponent = true;
            }

            resourceSkybox.Rules = rules;
            resourceSkybox.AssumePreloaded = assumePreloaded;
            // Passes true only when an existing component was reused.
            resourceSkybox.Respawn(newComponent == false);
            return resourceSkybox;
        }
    }
}
