/*
 * Shows resource-managed sprites on a SpriteRenderer through the shared load and preview flow.
 * CanLoad finds and caches the renderer, FinishLoadRequest assigns the loaded Sprite to it instead
 * of spawning an object, and OnReleased clears it. Previews remember the sprite they replaced, and
 * OnDestroyPreview restores it. One SpawnSprite overload reuses a given renderer's GameObject and
 * the other builds a new child object; both then set the rules and trigger a respawn.
 */
using System;
using ResourceManager.Rules;
using UnityEngine;

namespace ResourceManager.Components
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(SpriteRenderer))]
    [AddComponentMenu("Driftwood Games/Resource Manager/Resource Sprite")]
    public sealed class ResourceSprite : ResourceBehaviour
    {
        private SpriteRenderer spriteRenderer;
        private Sprite previousSprite;
        /// <summary>
        /// Set by the first preview so that later previews keep the originally displayed sprite in
        /// previousSprite. Cleared when the preview ends.
        /// </summary>
        private bool previewActive = false;

        public override Type AssetType
        {
            get
            {
                return typeof(Sprite);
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
                return "sprite";
            }
        }

        protected override void OnReleased()
        {
            if (spriteRenderer != null)
            {
                spriteRenderer.sprite = null;
                spriteRenderer = null;
            }
        }

        protected override bool CanLoad(out string error)
        {
            // The renderer is found lazily because OnReleased and OnDestroyPreview drop the cached
            // reference.
            if (spriteRenderer == null)
            {
                spriteRenderer = GetComponent<SpriteRenderer>();
            }

            if (spriteRenderer != null)
            {
                error = null;
                return true;
            }
            error = "There is no sprite renderer component available.";
            return false;
        }

        protected override bool FinishLoadRequest(ResourceLoadRequest loadRequest, UnityEngine.Object loadedAsset, out UnityEngine.Object spawnedObject, out string error)
        {
            // The sprite is assigned to the existing renderer, so no spawned object is reported.
            spawnedObject = null;

            if (spriteRenderer == null)
            {
                error = "There is no sprite renderer component available.";
                return false;
            }

            Sprite sprite = loadedAsset as Sprite;

            if (sprite != null)
            {
                spriteRenderer.sprite = sprite;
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
            // Looked up on every call because OnDestroyPreview clears the cached renderer.
            spriteRenderer = GetComponent<SpriteRenderer>();
            if (!previewActive)
            {
                previousSprite = spriteRenderer.sprite;
                previewActive = true;
            }
            // A preview asset that is not a Sprite shows no sprite until the preview ends.
            spriteRenderer.sprite = previewAsset as Sprite;
        }

        protected override void OnDestroyPreview()
        {
            previewActive = false;
            if (spriteRenderer != null)
            {
                spriteRenderer.sprite = previousSprite;
                // Clearing the reference makes the next CanLoad look the renderer up again.
                spriteRenderer = null;
                previousSprite = null;
            }
        }

        /// <summary>
        /// Spawns a sprite from the resource manager attached to the given sprite renderer instance.
        /// </summary>
        /// <param name="renderer">The renderer instance to attach to.</param>
        /// <param name="rules">The sprite filtering rules.</param>
        /// <param name="assumePreloaded">If the sprite is assumed to be preloaded.</param>
        /// <returns>The spawned component.</returns>
        public static ResourceSprite SpawnSprite(SpriteRenderer renderer, ResourceFilterRules rules, bool assumePreloaded = false)
        {
            if (renderer == null)
            {
                throw new ArgumentNullException("renderer");
            }

            if (rules == null)
            {
                throw new ArgumentNullException("rules");
            }

            // Null arguments throw in any mode. Outside play mode nothing is added and null is
            // returned.
            if (!Application.isPlaying)
            {
                return null;
            }

            bool newComponent = false;
            GameObject soundObject = renderer.gameObject;
            ResourceSprite resourceSprite = soundObject.GetComponent<ResourceSprite>();

            // An existing ResourceSprite on the renderer's object is reused rather than a second
            // one being added.
            if (resourceSprite == null)
            {
                resourceSprite = soundObject.AddComponent<ResourceSprite>();
                newComponent = true;
            }

            resourceSprite.Rules = rules;
            resourceSprite.AssumePreloaded = assumePreloaded;
            // Passes true only when an existing component was reused.
            resourceSprite.Respawn(newComponent == false);
            return resourceSprite;
        }

        /// <summary>
        /// Spawns a sprite from the resource manager.
        /// </summary>
        /// <param name="name">The name of the game object.</param>
        /// <param name="rules">The sprite filter rules.</param>
        /// <param name="parent">The parent to spawn the sprite inside.</param>
        /// <param name="assumePreloaded">If the sprite is assumed to be preloaded.</param>
        /// <returns>The spawned resource sprite.</returns>
        public static ResourceSprite SpawnSprite(string name, ResourceFilterRules rules, Transform parent, bool assumePreloaded = false)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            // Empty names are rejected as well as null ones.
            if (name.Length == 0)
            {
                throw new ArgumentException("The name cannot be empty.", "name");
            }

            if (rules == null)
            {
                throw new ArgumentNullException("rules");
            }

            if (!Application.isPlaying)
            {
                return null;
            }

            // The constructor adds both components at once, so the GetComponent call below always
            // finds the ResourceSprite.
            GameObject newParentObject = new GameObject(name, new[] { typeof(SpriteRenderer), typeof(ResourceSprite) });
            Transform newTransform = newParentObject.transform;
            // With a null parent the object stays at the scene root. The local position, rotation
            // and scale are then reset so the object sits exactly on its parent's origin.
            newTransform.SetParent(parent);
            newTransform.localPosition = Vector3.zero;
            newTransform.localRotation = Quaternion.identity;
            newTransform.localScale = Vector3.one;

            ResourceSprite resourceSprite = newParentObject.GetComponent<ResourceSprite>();

            resourceSprite.Rules = rules;
            resourceSprite.AssumePreloaded = assumePreloaded;
            // Always false here, because the component was just created.
            resourceSprite.Respawn(false);
            return resourceSprite;
        }
    }
}
