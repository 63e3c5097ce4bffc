using UnityEngine;
using UnityEngine.UI;

namespace ResourceManager.Components
{
    /// <summary>
    /// A <see cref="ResourceBehaviour"/> class that loads a resource texture and sets it on a
    /// <see cref="UnityEngine.UI.RawImage">RawImage</see> component.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RawImage))]
    [AddComponentMenu("SolvoVex/Resource Manager/Resource Raw Image Texture")]
    public sealed class ResourceRawImageTexture : ResourceBehaviour
    {
        /// <summary>
        /// The asset type loaded by this component. In this case - a <see cref="Texture"/> asset.
        /// </summary>
        public override System.Type AssetType
        {
            get { return typeof(Texture); }
        }

        /// <summary>
        /// Always <c>true</c> because the loaded texture is shown in the raw image.
        /// </summary>
        public override bool SupportsPreviews
        {
            get { return true; }
        }

        /// <summary>
        /// Returns the resource type name for this component ("texture").
        /// </summary>
        protected override string ResourceTypeName { get { return "texture"; } }

        /// <summary>
        /// The assigned raw image component.
        /// </summary>
        private RawImage rawImage = null;

        /// <summary>
        /// The texture that is being shown right now, used for previews.
        /// </summary>
        private Texture previousTexture = null;

        /// <summary>
        /// Whether a preview is currently shown and <see cref="previousTexture"/> holds the original texture.
        /// </summary>
        private bool previewActive = false;

        /// <summary>
        /// Forces the UI RawImage to redraw itself with this change.
        /// </summary>
        /// <param name="rawImage">The component if any.</param>
        private static void ForceImageUpdate(RawImage rawImage)
        {
            // This marks layout, vertices and material for rebuild, so the preview change is drawn
            // right away.
            rawImage.SetAllDirty();
        }

        /// <summary>
        /// Called when no longer necessary to keep the resource.
        /// </summary>
        protected override void OnReleased()
        {
            // This clears the displayed texture and drops the cached component, so the next
            // CanLoad looks it up again.
            if (rawImage != null)
            {
                rawImage.texture = null;
                rawImage = null;
            }
        }

        /// <summary>
        /// Called before a resource is loaded by this component.
        /// </summary>
        /// <remarks>
        /// Derived components need to implement this to prepare anything that would be necessary for actually
        /// loading the resource and perhaps fail outright if the resource could not be loaded right there right
        /// then. Also the found action or error must be set or this would throw an exception as it does not allow
        /// referring nulls anywhere.
        /// </remarks>
        /// <param name="error">The error encountered when trying to load the resource.</param>
        /// <returns>
        /// <c>true</c> if the resource can be loaded now, otherwise <c>false</c> as determined by the type of
        /// component and state encountered.
        /// </returns>
        protected override bool CanLoad(out string error)
        {
            if (rawImage == null)
            {
                // The lookup runs only when nothing is cached, including after a release or a
                // preview was destroyed.
                rawImage = GetComponent<RawImage>();
            }

            if (rawImage != null)
            {
                error = null;
                return true;
            }
            else
            {
                error = "There is no raw image UI component available.";
                return false;
            }
        }

        /// <summary>
        /// Called when the actual resource loading is completed and has succeeded.
        /// </summary>
        /// <remarks>
        /// Derived components need to implement this to do the specific work for the resource type - actually
        /// spawning the resource as a GameObject or assigning it to a component or whatever is the desired end
        /// result.
        /// <para/>
        /// Tries to assign the loaded resource as the RawImage texture if the component is found.
        /// </remarks>
        /// <param name="loadRequest">
        /// The load request that was used to load the resource. Not necessary to care about in most cases.
        /// </param>
        /// <param name="loadedAsset">
        /// The actual asset that was loaded. Its type should be the same as the type of resource that is expected
        /// by the component, but if this is a different type than the loading failed and true needs to be returned
        /// for the spawned object.
        /// <para/>
        /// Might be useful for data preloading or other purposes that do not require an actual in-world object.
        /// </param>
        /// <param name="spawnedObject">
        /// The spawned object that was generated. Generally this is only used for prefab spawning. Others leave
        /// this null.
        /// </param>
        /// <param name="error">The error encountered when trying to load or spawn the resource.</param>
        /// <returns>
        /// <c>true</c> if loading was successful, otherwise <c>false</c> as determined by the type of component
        /// and the asset encountered. If <c>true</c> it is assumed <paramref name="spawnedObject"/> is also valid.
        /// </returns>
        protected override bool FinishLoadRequest(ResourceLoadRequest loadRequest, Object loadedAsset, out Object spawnedObject, out string error)
        {
            spawnedObject = null;
            // This is null when CanLoad failed or OnReleased ran before the load finished.
            if (rawImage == null)
            {
                error = "There is no raw image UI component available.";
                return false;
            }

            var texture = loadedAsset as Texture;
            if (texture != null)
            {
                // A runtime load assigns the texture without ForceImageUpdate, which is used only
                // on the preview paths.
                rawImage.texture = texture;
                error = null;
                return true;
            }
            else
            {
                error = string.Format("The loaded asset is not a Texture. Asset type: {0}", loadedAsset.GetType().FullName);
                return false;
            }
        }

        /// <summary>
        /// Called when a preview needs to be shown or setup for the resource.
        /// </summary>
        /// <remarks>
        /// Derived components need to implement this to do the specific work for the resource type - actually
        /// displaying the preview in a preferred or feasible way.
        /// <para/>
        /// This can be called for multiple resources at a time and multiple times. Derived components need to make
        /// sure nothing previous remain (duplicates as GameObjects for example) and that any changes to existing
        /// visual representation of the component remain intact.
        /// <para/>
        /// The resource is loaded in editor mode.
        /// </remarks>
        /// <param name="previewAsset">
        /// The preview asset to use. Its type should be the same as the type of resource that is expected by the
        /// component, but if this is a different type nothing can be done.
        /// </param>
        protected override void OnSetupPreview(Object previewAsset)
        {
            // The component is fetched again on every setup because OnDestroyPreview and
            // OnReleased null the cached reference.
            rawImage = GetComponent<RawImage>();
            // Only the first setup records the original texture. Later setups would otherwise save
            // a preview texture, and destroying the preview would keep it.
            if (!previewActive)
            {
                previousTexture = rawImage.texture;
                previewActive = true;
            }
            // An asset that is not a Texture becomes null and blanks the image during the preview.
            rawImage.texture = previewAsset as Texture;
            ForceImageUpdate(rawImage);
        }

        /// <summary>
        /// Called when a created preview needs to be destroyed.
        /// </summary>
        /// <remarks>
        /// Derived components need to implement this to do the specific work for the resource type - actually
        /// destroying the preview.
        /// </remarks>
        protected override void OnDestroyPreview()
        {
            // The flag is cleared first, so the next setup records the current texture as the
            // original.
            previewActive = false;
            if (rawImage != null)
            {
                rawImage.texture = previousTexture;
                ForceImageUpdate(rawImage);
                // Both references are dropped so that nothing from the preview is kept.
                rawImage = null;
                previousTexture = null;
            }
        }

        /// <summary>
        /// Initiates a new <see cref="ResourceRawImageTexture"/> spawning and loading given resource into a raw
        /// image componenent on object.
        /// </summary>
        /// <remarks>
        /// The object named <paramref name="name"/> is given the RawImage component and all other necessary components.
        /// </remarks>
        /// <param name="name">The name of the spawned object.</param>
        /// <param name="rules">The filter rules to use.</param>
        /// <param name="parent">The parent for the spawn object.</param>
        /// <param name="assumePreloaded"><c>true</c> if it is assumed the resource is preloaded, otherwise <c>false</c>.</param>
        /// <returns>The initiated component if it is possible during the play time, otherwise <c>null</c>.</returns>
        /// <exception cref="System.ArgumentNullException">The <paramref name="name"/> or the <paramref name="rules"/> is null.</exception>
        /// <exception cref="System.ArgumentException">The <paramref name="name"/> is empty.</exception>
        public static ResourceRawImageTexture SpawnTexture(string name, ResourceManager.Rules.ResourceFilterRules rules, Transform parent, bool assumePreloaded = false)
        {
            if (name == null)
            {
                throw new System.ArgumentNullException("name");
            }
            if (name.Length == 0)
            {
                throw new System.ArgumentException("The name cannot be empty.", "name");
            }
            if (rules == null)
            {
                throw new System.ArgumentNullException("rules");
            }

            // Outside play mode no object is created and null is returned, but the argument checks
            // above still throw.
            if (!Application.isPlaying)
            {
                return null;
            }

            // Create object
            var obj = new GameObject(name, typeof(RawImage), typeof(ResourceRawImageTexture));
            // Setup transform of the parent
            var transform = obj.transform;
            // A null parent leaves the object at the scene root. The local resets that follow
            // place it at the parent's origin with no rotation and unit scale.
            transform.SetParent(parent);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
            // Setup component
            var component = obj.GetComponent<ResourceRawImageTexture>();
            // These are set before Respawn is called, so any load it begins uses these rules and
            // the preload assumption.
            component.Rules = rules;
            component.AssumePreloaded = assumePreloaded;
            // Force respawn on component
            component.Respawn(false);

            // Return new component
            return component;
        }
    }
}
