using System.Collections;
using UnityEngine;

namespace ResourceManager.Components
{
    /// <summary>
    /// A <see cref="ResourceBehaviour"/> class that loads and spawns a set of resource prefabs in the child
    /// transforms of its own transform.
    /// </summary>
    [AddComponentMenu("SolvoVex/Resource Manager/Resource Prefab Group")]
    public sealed class ResourcePrefabGroup : ResourceBehaviour
    {
        /// <summary>
        /// If each prefab spawn is mixed, otherwise all would be the same.
        /// </summary>
        [Tooltip("If each prefab spawn is mixed, otherwise all would be the same.")]
        [SerializeField]
        private bool mixedPrefabs = true;

        /// <summary>
        /// If duplicated prefabs are allowed (only used with mixed prefabs).
        /// </summary>
        [Tooltip("If duplicated prefabs are allowed (only used with mixed prefabs).")]
        [SerializeField]
        private bool allowDuplicates = true;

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
        /// Always <c>true</c> because the loaded prefabs are shown as GameObjects.
        /// </summary>
        public override bool SupportsPreviews
        {
            get { return true; }
        }

        /// <summary>
        /// Immediate spawned objects of this component instance.
        /// </summary>
        /// <remarks>
        /// This value is <c>null</c> until the resources are loaded and spawned. Also the size of the array might
        /// not match the same amount of found resources if any resources failed to load or were not found in the
        /// first place.
        /// <para/>
        /// Do not allow the size to change in any features relying on this to allow it not to crash.
        /// </remarks>
        public GameObject[] SpawnedObjects
        {
            get { return spawnedObjects; }
        }

        /// <summary>
        /// Returns the resource type name for this component ("prefab").
        /// </summary>
        protected override string ResourceTypeName { get { return "prefab"; } }

        /// <summary>
        /// Called when the component is set up.
        /// </summary>
        protected override void OnSetup()
        {
            var parentTransform = transform;
            var parentChildCount = parentTransform.childCount;
            if (parentChildCount == 0)
            {
                childTransforms = null;
                Debug.LogWarningFormat(this, "A resource prefab group [{0}] had no children to spawn prefabs under. Is this intended?", name);
                return;
            }

            childTransforms = new Transform[parentChildCount];
            for (int i = 0; i < parentChildCount; i++)
            {
                childTransforms[i] = parentTransform.GetChild(i);
            }
        }

        /// <summary>
        /// Called when the component is being destroyed.
        /// </summary>
        protected override void OnDestroying()
        {
            childTransforms = null;
            spawnedObjects = null;
        }

        /// <summary>
        /// Called when no longer necessary to keep the resource.
        /// </summary>
        protected override void OnReleased()
        {
            if (spawnedObjects != null)
            {
                for (int i = 0; i < spawnedObjects.Length; i++)
                {
                    Destroy(spawnedObjects[i]);
                }
                spawnedObjects = null;
            }
        }

        /// <summary>
        /// The routine for actually loading resources.
        /// </summary>
        /// <returns>Enumerator for the routine or none.</returns>
        protected override IEnumerator LoadRoutine()
        {
            if (childTransforms == null || childTransforms.Length == 0)
            {
                Debug.LogErrorFormat(this, "Failed to load prefabs when missing child transforms.");
                OnFailedToLoad(null, transform);
                yield break;
            }

            if (mixedPrefabs)
            {
                yield return StartCoroutine(LoadMixedPrefabs());
            }
            else
            {
                yield return StartCoroutine(LoadSamePrefabs());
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
            error = "This is not implemented.";
            return false;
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
            if (prefab == null)
            {
                return;
            }

            var parentChildCount = transform.childCount;
            if (parentChildCount == 0)
            {
                return;
            }

            previewObjects = new GameObject[parentChildCount];
            for (int i = 0; i < parentChildCount; i++)
            {
                var childTransform = transform.GetChild(i);
                var previewObject = Object.Instantiate(prefab);
                previewObject.hideFlags = HideFlags.DontSave | HideFlags.HideInHierarchy | HideFlags.NotEditable;
                var previewTransform = previewObject.transform;
                var scale = previewTransform.localScale;
                previewTransform.parent = childTransform;
                previewTransform.localPosition = Vector3.zero;
                previewTransform.localRotation = Quaternion.identity;
                previewTransform.localScale = scale;
                previewObjects[i] = previewObject;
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
            if (previewObjects != null)
            {
                for (int i = 0; i < previewObjects.Length; i++)
                {
                    Object.DestroyImmediate(previewObjects[i]);
                }
                previewObjects = null;
            }
        }

        /// <summary>
        /// Called when drawing gizmos so the component needs to draw them.
        /// </summary>
        protected override void OnDrawResourceGizmos()
        {
            var parentChildCount = transform.childCount;
            for (int i = 0; i < parentChildCount; i++)
            {
                var childTransform = transform.GetChild(i);
                DrawGizmoIcon(childTransform.position);
            }
        }

        /// <summary>
        /// Creates a new <see cref="ResourcePrefabGroup"/> component object.
        /// </summary>
        /// <remarks>
        /// Used by the spawning methods to create the initial object.
        /// <para/>
        /// Sets up:
        /// <list type="bullet">
        /// <item><configuration>
        /// <description>Mixed prefabs - <paramref name="mixedPrefabs"/>.</description>
        /// </configuration></item>
        /// <item><configuration>
        /// <description>Duplicates - <paramref name="allowDuplicates"/>.</description>
        /// </configuration></item>
        /// </list>
        /// </remarks>
        /// <param name="rules">The resource filter rules for this prefab.</param>
        /// <param name="mixedPrefabs">
        /// The value to set to <see cref="mixedPrefabs"/>.
        /// <para/>
        /// If each prefab spawn is mixed, otherwise all would be the same.
        /// </param>
        /// <param name="allowDuplicates">
        /// The value to set to <see cref="allowDuplicates"/> if <paramref name="mixedPrefabs"/> is enabled.
        /// <para/>
        /// If duplicated prefabs are allowed (only used with mixed prefabs).
        /// </param>
        /// <param name="parent">The parent for the prefabs.</param>
        /// <param name="assumePreloaded"><c>true</c> if it is assumed the resource is preloaded, otherwise <c>false</c>.</param>
        /// <returns>The created component object or <c>null</c> if not possible.</returns>
        /// <exception cref="System.ArgumentNullException">The <paramref name="parent"/> or the <paramref name="rules"/> is null.</exception>
        private static ResourcePrefabGroup CreatePrefabGroup(ResourceManager.Rules.ResourceFilterRules rules, bool mixedPrefabs, bool allowDuplicates, Transform parent, bool assumePreloaded = false)
        {
            if (rules == null)
            {
                throw new System.ArgumentNullException("rules");
            }
            if (parent == null)
            {
                throw new System.ArgumentNullException("parent");
            }

            if (!Application.isPlaying)
            {
                return null;
            }

            // Apply to existing object
            var component = parent.gameObject.AddComponent<ResourcePrefabGroup>();
            component.Rules = rules;
            component.AssumePreloaded = assumePreloaded;
            component.mixedPrefabs = mixedPrefabs;
            component.allowDuplicates = allowDuplicates;

            return component;
        }

        /// <summary>
        /// Loads the resources with mixed prefabs mode.
        /// </summary>
        /// <remarks>
        /// This uses the <see cref="childTransforms"/> and the loaded resources to spawn them.
        /// </remarks>
        /// <returns>Enumerator or nothing.</returns>
        private IEnumerator LoadMixedPrefabs()
        {
            var childCount = childTransforms.Length;
            ResourceLoadRequest[] loadRequests = LoadResourcesAsync(childCount, allowDuplicates);

            if (loadRequests != null && loadRequests.Length > 0)
            {
                spawnedObjects = new GameObject[loadRequests.Length];
                for (int i = 0; i < loadRequests.Length; i++)
                {
                    var loadRequest = loadRequests[i];
                    var childTransform = childTransforms[i];
                    if (loadRequest == null)
                    {
                        OnFailedToLoad(null, childTransform);
                        Debug.LogErrorFormat(this, "Unable to find a prefab resource for: {0}", name);
                    }
                    else
                    {
                        if (!loadRequest.IsDone)
                        {
                            yield return loadRequest;
                        }
                        if (loadRequest.IsAborted) { yield break; }
                        var prefab = loadRequest.Asset as GameObject;
                        if (prefab != null)
                        {
                            // Apply to child transform
                            var spawnedObject = Instantiate(prefab, childTransform);
                            var childTransformComponent = spawnedObject.transform;
                            childTransformComponent.localPosition = Vector3.zero;
                            childTransformComponent.localRotation = Quaternion.identity;
                            spawnedObjects[i] = spawnedObject;
                            OnLoaded(loadRequest, childTransform, spawnedObject);
                        }
                        else if (loadRequest.HasError)
                        {
                            spawnedObjects[i] = null;
                            OnFailedToLoad(loadRequest, childTransform);
                            Debug.LogErrorFormat(this, "Unable to load prefab resource: {0}\nReason: {1}", loadRequest.Resource, loadRequest.Error);
                        }
                        else
                        {
                            spawnedObjects[i] = null;
                            OnFailedToLoad(loadRequest, childTransform);
                            Debug.LogErrorFormat(this, "Unable to load prefab resource: {0}", loadRequest.Resource);
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < childTransforms.Length; i++)
                {
                    var childTransform = childTransforms[i];
                    OnFailedToLoad(null, childTransform);
                }
                Debug.LogWarningFormat(this, "Unable to find any prefab resource that matches the filter for group: {0}", name);
            }
        }

        /// <summary>
        /// Loads the resources with single resource repeated mode.
        /// </summary>
        /// <remarks>
        /// This uses the <see cref="childTransforms"/> and the loaded resource to spawn them all.
        /// </remarks>
        /// <returns>Enumerator or nothing.</returns>
        private IEnumerator LoadSamePrefabs()
        {
            var childCount = childTransforms.Length;
            ResourceLoadRequest loadRequest = LoadResourceAsync();

            if (loadRequest != null)
            {
                if (!loadRequest.IsDone)
                {
                    yield return loadRequest;
                }
                if (loadRequest.IsAborted) { yield break; }
                var prefab = loadRequest.Asset as GameObject;
                if (prefab != null)
                {
                    spawnedObjects = new GameObject[childCount];
                    for (int i = 0; i < childCount; i++)
                    {
                        var childTransform = childTransforms[i];
                        // Apply to child transform
                        var spawnedObject = Instantiate(prefab, childTransform);
                        var childTransformComponent = spawnedObject.transform;
                        childTransformComponent.localPosition = Vector3.zero;
                        childTransformComponent.localRotation = Quaternion.identity;
                        spawnedObjects[i] = spawnedObject;
                        OnLoaded(loadRequest, childTransform, spawnedObject);
                    }
                }
                else if (loadRequest.HasError)
                {
                    for (int i = 0; i < childTransforms.Length; i++)
                    {
                        var childTransform = childTransforms[i];
                        OnFailedToLoad(loadRequest, childTransform);
                    }
                    Debug.LogErrorFormat(this, "Unable to load prefab resource: {0}\nReason: {1}", loadRequest.Resource, loadRequest.Error);
                }
                else
                {
                    for (int i = 0; i < childTransforms.Length; i++)
                    {
                        var childTransform = childTransforms[i];
                        OnFailedToLoad(loadRequest, childTransform);
                    }
                    Debug.LogErrorFormat(this, "Unable to load prefab resource: {0}", loadRequest.Resource);
                }
            }
            else
            {
                for (int i = 0; i < childTransforms.Length; i++)
                {
                    var childTransform = childTransforms[i];
                    OnFailedToLoad(null, childTransform);
                }
                Debug.LogWarningFormat(this, "Unable to find any prefab resource that matches the filter for group: {0}", name);
            }
        }

        /// <summary>
        /// The found child transforms for spawning.
        /// </summary>
        private Transform[] childTransforms = null;

        /// <summary>
        /// The spawned objects if any.
        /// </summary>
        private GameObject[] spawnedObjects = null;

        /// <summary>
        /// The spawned objects for previews.
        /// </summary>
        private GameObject[] previewObjects = null;

        /// <summary>
        /// Initiates a new <see cref="ResourcePrefabGroup"/> spawning and loading given resources.
        /// </summary>
        /// <param name="rules">The filter rules to use.</param>
        /// <param name="mixedPrefabs">If each prefab spawn is mixed, otherwise all would be the same.</param>
        /// <param name="allowDuplicates">If duplicated prefabs are allowed (only used with mixed prefabs).</param>
        /// <param name="parent">The parent of the component containing the child Transforms for the prefabs.</param>
        /// <param name="assumePreloaded"><c>true</c> if it is assumed the resource is preloaded, otherwise <c>false</c>.</param>
        /// <returns>The initiated component if it is possible during the play time, otherwise <c>null</c>.</returns>
        /// <exception cref="System.ArgumentNullException">The <paramref name="parent"/> or the <paramref name="rules"/> is null.</exception>
        public static ResourcePrefabGroup SpawnPrefabs(ResourceManager.Rules.ResourceFilterRules rules, bool mixedPrefabs, bool allowDuplicates, Transform parent, bool assumePreloaded = false)
        {
            var component = CreatePrefabGroup(rules, mixedPrefabs, allowDuplicates, parent, assumePreloaded);
            if (component == null)
            {
                return null;
            }

            // Force respawn on component
            component.Respawn(false);

            return component;
        }

        /// <summary>
        /// Initiates a new <see cref="ResourcePrefab"/> spawning and loading given resources with spawn bounds.
        /// </summary>
        /// <param name="rules">The filter rules to use.</param>
        /// <param name="mixedPrefabs">If each prefab spawn is mixed, otherwise all would be the same.</param>
        /// <param name="allowDuplicates">If duplicated prefabs are allowed (only used with mixed prefabs).</param>
        /// <param name="parent">The parent of the component containing the child Transforms for the prefabs.</param>
        /// <param name="boundsSize">The spawn bounds diameter in meters.</param>
        /// <param name="positionInBounds">
        /// How the position for spawn is calculated. See the associated enumeration for details.
        /// </param>
        /// <param name="assumePreloaded"><c>true</c> if it is assumed the resource is preloaded, otherwise <c>false</c>.</param>
        /// <returns>The initiated component if it is possible during the play time, otherwise <c>null</c>.</returns>
        /// <exception cref="System.ArgumentNullException">The <paramref name="parent"/> or the <paramref name="rules"/> is null.</exception>
        public static ResourcePrefabGroup SpawnPrefabsWithBounds(ResourceManager.Rules.ResourceFilterRules rules, bool mixedPrefabs, bool allowDuplicates, Transform parent, float boundsSize, ResourcePrefabSpawnBounds.Positioning positionInBounds, bool assumePreloaded = false)
        {
            var component = CreatePrefabGroup(rules, mixedPrefabs, allowDuplicates, parent, assumePreloaded);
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
