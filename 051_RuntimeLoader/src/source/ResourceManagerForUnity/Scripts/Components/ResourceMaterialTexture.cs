using UnityEngine;

namespace ResourceManager.Components
{
    /// <summary>
    /// A <see cref="ResourceBehaviour"/> class that loads a resource texture and sets it on a material.
    /// </summary>
    [AddComponentMenu("SolvoVex/Resource Manager/Resource Material Texture")]
    public sealed class ResourceMaterialTexture : ResourceBehaviour
    {
        /// <summary>
        /// The material to set the texture on.
        /// </summary>
        [Tooltip("The material to set the texture on.")]
        [SerializeField]
        private Material material = null;

        /// <summary>
        /// The name of the property in the material.
        /// </summary>
        [Tooltip("The name of the property in the material.")]
        [SerializeField]
        private string propertyName = "_MainTex";

        /// <summary>
        /// The cached identifier of the property name in the material.
        /// </summary>
        private int propertyID = -1;

        /// <summary>
        /// The used variant of the material in which a texture has been set.
        /// </summary>
        private Material usedMaterial = null;

        /// <summary>
        /// The asset type loaded by this component. In this case - a <see cref="Texture"/> asset.
        /// </summary>
        public override System.Type AssetType
        {
            get { return typeof(Texture); }
        }

        /// <summary>
        /// Always <c>true</c> because the loaded texture is shown in the material.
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
        /// The cached identifier of the property name in the material, used for previews.
        /// </summary>
        private int previewPropertyID = -1;

        /// <summary>
        /// The material used to show the preview.
        /// </summary>
        private Material previewMaterial = null;

        /// <summary>
        /// The texture that is being shown in the material right now, used for previews.
        /// </summary>
        private Texture previousTexture = null;
        /// <summary>
        /// This is true while a preview is shown and previousTexture holds the texture the material
        /// had before the first preview.
        /// </summary>
        private bool previewActive = false;

        /// <summary>
        /// Called when no longer necessary to keep the resource.
        /// </summary>
        protected override void OnReleased()
        {
            // This clears the property on the material used by the last load, so the material no
            // longer shows the released texture.
            if (usedMaterial != null)
            {
                usedMaterial.SetTexture(propertyID, null);
            }
            // This is reset even when it was already null, so a second release does nothing.
            usedMaterial = null;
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
            if (material != null)
            {
                // The material is captured here so that FinishLoadRequest and OnReleased work on
                // the material that was present when the load began.
                usedMaterial = material;
                error = null;
                return true;
            }
            else
            {
                error = "There is no material available.";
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
            if (usedMaterial == null)
            {
                error = "There is no material available.";
                return false;
            }

            var texture = loadedAsset as Texture;
            if (texture != null)
            {
                // The ID is looked up once and cached with -1 as the "not yet" value, so a later
                // change to propertyName has no effect after the first successful load.
                if (propertyID == -1) { propertyID = Shader.PropertyToID(propertyName); }
                usedMaterial.SetTexture(propertyID, texture);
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
            previewMaterial = material;
            if (previewMaterial != null)
            {
                // Unlike propertyID, this is recomputed on every setup, so editor changes to
                // propertyName are picked up.
                previewPropertyID = Shader.PropertyToID(propertyName);
                // Only the first setup records the original texture. Later setups would otherwise
                // record a preview texture, and the restore would leave that preview in place.
                if (!previewActive)
                {
                    previousTexture = previewMaterial.GetTexture(previewPropertyID);
                    previewActive = true;
                }
                // An asset that is not a Texture becomes null and clears the property for the
                // preview.
                var texture = previewAsset as Texture;
                previewMaterial.SetTexture(previewPropertyID, texture);
            }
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
            previewActive = false;
            if (previewMaterial != null)
            {
                // This puts back the texture recorded on the first setup. Calling it without a
                // prior setup does nothing because previewMaterial is null.
                previewMaterial.SetTexture(previewPropertyID, previousTexture);
            }
            previewMaterial = null;
        }

        /// <summary>
        /// Initiates a new <see cref="ResourceMaterialTexture"/> spawning and loading given resource into the material.
        /// </summary>
        /// <param name="material">The material to set the texture to.</param>
        /// <param name="propertyName">The name of the material property to set the texture to.</param>
        /// <param name="rules">The filter rules to use.</param>
        /// <param name="assumePreloaded"><c>true</c> if it is assumed the resource is preloaded, otherwise <c>false</c>.</param>
        /// <returns>The initiated component if it is possible during the play time, otherwise <c>null</c>.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <paramref name="material"/> or the <paramref name="propertyName"/> or the <paramref name="rules"/> is null.
        /// </exception>
        public static ResourceMaterialTexture SetMaterialTexture(Material material, string propertyName, ResourceManager.Rules.ResourceFilterRules rules, bool assumePreloaded = false)
        {
            if (material == null) { throw new System.ArgumentNullException("material"); }
            if (propertyName == null) { throw new System.ArgumentNullException("propertyName"); }
            if (rules == null) { throw new System.ArgumentNullException("rules"); }

            // Outside play mode no object is created and null is returned, but the argument checks
            // above still throw.
            if (!Application.isPlaying)
            {
                return null;
            }

            // Create object
            var obj = new GameObject("_ResourceMaterialTexture_", typeof(ResourceMaterialTexture));
            // Setup component
            var component = obj.GetComponent<ResourceMaterialTexture>();
            // These values are assigned before Respawn is called, so any load it begins uses this
            // material, property and rules.
            component.material = material;
            component.propertyName = propertyName;
            // The ID is filled in here, so FinishLoadRequest skips its lazy lookup.
            component.propertyID = Shader.PropertyToID(propertyName);
            component.Rules = rules;
            component.AssumePreloaded = assumePreloaded;
            // Force respawn on component
            component.Respawn(false);

            // Return new component
            return component;
        }
    }
}
