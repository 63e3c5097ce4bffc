using UnityEngine;

namespace ResourceManager.Components
{
    /// <summary>
    /// A <see cref="ResourceBehaviour"/> class that loads and spawns a single resource prefab and only this time.
    /// </summary>
    /// <remarks>
    /// When the prefab is spawned it is assumed that there is only one prefab in the hierarchy and all necessary
    /// components are expected to be found from that prefab object.
    /// </remarks>
    [AddComponentMenu("SolvoVex/Resource Manager/Resource Prefab")]
    public sealed class ResourcePrefab : ResourceBehaviour
    {
        /// <summary>
        /// The asset type loaded by this component. In this case - a <see cref="GameObject"/> asset.
        /// </summary>
        /// <remarks>
        /// Note that as the asset can also be a <see cref="Transform"/> with regards the
        /// <see cref="ResourceProviderBase.AssetType"/> in the search it is converted to be such.
        /// </remarks>
        public override System.Type AssetType
        {
            get { return typeof(GameObject); }
        }

        /// <summary>
        /// Always <c>true</c> because the loaded prefab is shown on the GameObject.
        /// </summary>
        public override bool SupportsPreviews
        {
            get { return true; }
        }

        /// <summary>
        /// An immediate spawned object of this component instance.
        /// </summary>
        /// <remarks>
        /// This value is <c>null</c> until the resource is loaded and spawned.
        /// </remarks>
        public GameObject SpawnedObject
        {
            get { return spawnedObject; }
        }

        /// <summary>
        /// Returns the resource type name for this component ("prefab").
        /// </summary>
        protected override string ResourceTypeName { get { return "prefab"; } }

        /// <summary>
        /// Creates a new <see cref="ResourcePrefab"/> component object.
        /// </summary>
        /// <remarks>
        /// Used by the spawning methods to create the initial object.
        /// </remarks>
        /// <param name="name">The spawned object name.</param>
        /// <param name="rules">The resource filter rules for this prefab.</param>
        /// <param name="parent">The parent if any.</param>
        /// <param name="assumePreloaded"><c>true</c> if it is assumed the resource is preloaded, otherwise <c>false</c>.</param>
        /// <returns>The created component object or <c>null</c> if not possible.</returns>
        /// <exception cref="System.ArgumentNullException">The <paramref name="name"/> or the <paramref name="rules"/> is null.</exception>
        /// <exception cref="System.ArgumentException">The <paramref name="name"/> is empty.</exception>
        private static ResourcePrefab CreatePrefab(string name, ResourceManager.Rules.ResourceFilterRules rules, Transform parent, bool assumePreloaded = false)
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

            if (!Application.isPlaying)
            {
                return null;
            }

            // Create object
            var obj = new GameObject(name, typeof(ResourcePrefab));
            // Setup transform of the parent
            var transform = obj.transform;
            transform.SetParent(parent);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
            // Setup component
            var component = obj.GetComponent<ResourcePrefab>();
            component.Rules = rules;
            component.AssumePreloaded = assumePreloaded;

            return component;
        }

        /// <summary>
        /// The spawned object if any.
        /// </summary>
        private GameObject spawnedObject = null;

        /// <summary>
        /// The spawned object for previews.
        /// </summary>
        private GameObject previewObject = null;

        /// <summary>
        /// Called when the component is being destroyed.
        /// </summary>
        /// <remarks>
        /// Overridden to void the spawned object.
        /// </remarks>
        protected override void OnDestroying()
        {
            spawnedObject = null;
        }

        /// <summary>
        /// Called when no longer necessary to keep the resource.
        /// </summary>
        /// <remarks>
        /// Overridden to destroy the spawned object as well.
        /// </remarks>
        protected override void OnReleased()
        {
            if (spawnedObject != null)
            {
                Destroy(spawnedObject);
                spawnedObject = null;
            }
        }

        /// <summary>
        /// Called when the actual resource loading is completed and has succeeded.
        /// </summary>
        /// <remarks>
        /// Called when the actual resource loading is completed and has succeeded.
        /// <para/>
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
            var prefab = loadedAsset as GameObject;
            if (prefab != null)
            {
                this.spawnedObject = Object.Instantiate(prefab, transform);
                spawnedObject = this.spawnedObject;

                // Ensure local transform is zeroed
                var childTransform = this.spawnedObject.transform;
                childTransform.localPosition = Vector3.zero;
                childTransform.localRotation = Quaternion.identity;

                // Resolve no error
                error = null;
                return true;
            }
            else
            {
                spawnedObject = null;
                error = string.Format("The loaded asset is not a GameObject. Asset type: {0}", loadedAsset.GetType().FullName);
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
            var prefab = previewAsset as GameObject;
            if (prefab == null) { return; }

            previewObject = Object.Instantiate(prefab);
            previewObject.hideFlags = HideFlags.DontSave | HideFlags.HideInHierarchy | HideFlags.NotEditable;
            var previewTransform = previewObject.transform;
            var scale = previewTransform.localScale;
            previewTransform.parent = transform;
            previewTransform.localPosition = Vector3.zero;
            previewTransform.localRotation = Quaternion.identity;
            previewTransform.localScale = scale;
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
            if (previewObject != null)
            {
                Object.DestroyImmediate(previewObject);
                previewObject = null;
            }
        }

        /// <summary>
        /// Initiates a new <see cref="ResourcePrefab"/> spawning and loading given resource.
        /// </summary>
        /// <param name="name">The name of the spawned prefab object.</param>
        /// <param name="rules">The filter rules to use.</param>
        /// <param name="parent">The parent for the spawn object.</param>
        /// <param name="assumePreloaded"><c>true</c> if it is assumed the resource is preloaded, otherwise <c>false</c>.</param>
        /// <returns>The initiated component if it is possible during the play time, otherwise <c>null</c>.</returns>
        /// <exception cref="System.ArgumentNullException">The <paramref name="name"/> or the <paramref name="rules"/> is null.</exception>
        /// <exception cref="System.ArgumentException">The <paramref name="name"/> is empty.</exception>
        public static ResourcePrefab SpawnPrefab(string name, ResourceManager.Rules.ResourceFilterRules rules, Transform parent, bool assumePreloaded = false)
        {
            var component = CreatePrefab(name, rules, parent, assumePreloaded);
            if (component == null)
            {
                return null;
            }

            // Force respawn on component
            component.Respawn(false);

            return component;
        }

        /// <summary>
        /// Initiates a new <see cref="ResourcePrefab"/> spawning and loading given resource with spawn bounds.
        /// </summary>
        /// <param name="name">The name of the spawned prefab object.</param>
        /// <param name="rules">The filter rules to use.</param>
        /// <param name="parent">The parent for the spawn object.</param>
        /// <param name="boundsSize">The spawn bounds diameter in meters.</param>
        /// <param name="positionInBounds">
        /// How the position for spawn is calculated. See the associated enumeration for details.
        /// </param>
        /// <param name="assumePreloaded"><c>true</c> if it is assumed the resource is preloaded, otherwise <c>false</c>.</param>
        /// <returns>The initiated component if it is possible during the play time, otherwise <c>null</c>.</returns>
        /// <exception cref="System.ArgumentNullException">The <paramref name="name"/> or the <paramref name="rules"/> is null.</exception>
        /// <exception cref="System.ArgumentException">The <paramref name="name"/> is empty.</exception>
        public static ResourcePrefab SpawnPrefabWithBounds(string name, ResourceManager.Rules.ResourceFilterRules rules, Transform parent, float boundsSize, ResourcePrefabSpawnBounds.Positioning positionInBounds, bool assumePreloaded = false)
        {
            var component = CreatePrefab(name, rules, parent, assumePreloaded);
            if (component == null)
            {
                return null;
            }

            // Add bounds to spawn on
            var bounds = component.gameObject.AddComponent<ResourcePrefabSpawnBounds>();
            bounds.ResourceComponent = component;
            bounds.Size = boundsSize;
            bounds.PositionInBounds = positionInBounds;

            // Force respawn on component
            component.Respawn(false);

            return component;
        }
    }
}
