using System;
using System.Collections;
using UnityEngine;

namespace ResourceManager.Components
{
    /// <summary>
    /// A <see cref="ResourceBehaviour"/> class that preloads a set of resources for after editor time.
    /// </summary>
    /// <remarks>
    /// This might be used when there are multiple resources that have to be preloaded but would otherwise not be
    /// loaded at all in the scene and just using them from the editor might mess up their finding.
    /// </remarks>
    [AddComponentMenu("SolvoVex/Resource Manager/Resource Preloader")]
    public sealed class ResourcePreloader : ResourceBehaviour, ISerializationCallbackReceiver
    {
        /// <summary>
        /// The maximum count of resources to load. Zero or negative means unlimited count. Be careful with this.
        /// </summary>
        [Tooltip("The maximum count of resources to load. Zero or negative means unlimited count. Be careful with this.")]
        [SerializeField]
        private int maximumCount;

        /// <summary>
        /// The asset type to filter for resource preloading.
        /// </summary>
        [Tooltip("The asset type to filter for resource preloading.")]
        [SerializeField]
        private string assetTypeString = string.Empty;

        /// <summary>
        /// The asset type loaded by the component.
        /// </summary>
        [NonSerialized]
        private Type assetType;

        /// <summary>
        /// The asset type loaded by this component.
        /// </summary>
        /// <remarks>
        /// Note that this is <c>null</c> if no valid asset type is set.
        /// </remarks>
        public override Type AssetType
        {
            get { return assetType; }
        }

        /// <summary>
        /// The maximum count of resources to load.
        /// </summary>
        /// <remarks>
        /// Zero or negative means unlimited count. Be careful with this.
        /// </remarks>
        public int MaximumCount
        {
            get { return maximumCount; }
            set { maximumCount = value; }
        }

        /// <summary>
        /// This is overridden to force a respawn so changes to variables could take effect.
        /// </summary>
        protected override bool RespawnOnEnable { get { return true; } }

        /// <summary>
        /// This is overridden to force resource loaded go away when the component is no longer enabled.
        /// </summary>
        protected override bool ReleaseOnDisable { get { return true; } }

        /// <summary>
        /// Returns the resource type name for this component. In this case - the name of <see cref="AssetType"/>.
        /// </summary>
        protected override string ResourceTypeName { get { return assetType.Name; } }

        /// <summary>
        /// Called before serialization happens.
        /// </summary>
        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            // Convert type
            assetType = TypeHelper.GetRuntimeSafeType(assetType);

            // Serialize type to the reference
            if (assetType != null)
            {
                assetTypeString = assetType.FullName;
            }
            else
            {
                assetTypeString = string.Empty;
            }
        }

        /// <summary>
        /// Called after serialization happens.
        /// </summary>
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            // Deserialize type from the reference
            if (!string.IsNullOrEmpty(assetTypeString))
            {
                assetType = TypeHelper.FindType(assetTypeString);
                // Ensure valid type
                if (assetType != null && assetType != typeof(UnityEngine.Object) && !assetType.IsSubclassOf(typeof(UnityEngine.Object)))
                {
                    assetType = null;
                }
            }
            // Clear null strings to null if anything
            else { assetType = null; }
        }

        /// <summary>
        /// Called when the component is being set up.
        /// </summary>
        protected override void OnSetup()
        {
            // Do not allow default loading ever
            AssumePreloaded = false;
        }

        /// <summary>
        /// Called when no longer necessary to keep the resource.
        /// </summary>
        /// <remarks>
        /// Does nothing.
        /// </remarks>
        protected override void OnReleased()
        {
        }

        /// <summary>
        /// The routine for actually loading resources.
        /// </summary>
        /// <returns>Enumerator for the routine or none.</returns>
        protected override IEnumerator LoadRoutine()
        {
            if (assetType == null)
            {
                // Report missing if in game
                if (Application.isPlaying)
                {
                    if (!string.IsNullOrEmpty(assetTypeString))
                    {
                        Debug.LogErrorFormat(this, "Unable to find the asset type: {0}", assetTypeString);
                    }
                    else
                    {
                        Debug.LogError("Asset type is not set.", this);
                    }
                }
                OnFailedToLoad(null, transform);
                yield break;
            }
            else
            {
                ResourceLoadRequest[] loadRequests;
                if (maximumCount <= 0)
                {
                    // All found resources
                    loadRequests = LoadAllResourcesAsync();
                }
                else
                {
                    // Up to a maximum set of resources
                    loadRequests = LoadResourcesAsync(maximumCount, false);
                }

                if (loadRequests != null && loadRequests.Length > 0)
                {
                    for (int i = 0; i < loadRequests.Length; i++)
                    {
                        var loadRequest = loadRequests[i];
                        if (loadRequest == null)
                        {
                            OnFailedToLoad(null, transform);
                            Debug.LogErrorFormat(this, "Unable to find a {0} resource during preloading.", assetType.Name);
                        }
                        else
                        {
                            if (!loadRequest.IsDone)
                            {
                                yield return loadRequest;
                            }
                            if (loadRequest.IsAborted) { yield break; }
                            var asset = loadRequest.Asset;
                            if (asset != null)
                            {
                                // No need for objects to be kept alive
                                OnLoaded(loadRequest, transform, asset);
                            }
                            else if (loadRequest.HasError)
                            {
                                OnFailedToLoad(loadRequest, transform);
                                Debug.LogErrorFormat(this, "Unable to preload {0} resource: {1}\nReason: {2}", assetType.Name, loadRequest.Resource, loadRequest.Error);
                            }
                            else
                            {
                                OnFailedToLoad(loadRequest, transform);
                                Debug.LogErrorFormat(this, "Unable to preload {0} resource: {1}", assetType.Name, loadRequest.Resource);
                            }
                        }
                    }
                }
                else
                {
                    OnFailedToLoad(null, transform);
                    Debug.LogWarningFormat(this, "Unable to find any resource that matches the filter for preloader: {0}", name);
                }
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
        protected override bool FinishLoadRequest(ResourceLoadRequest loadRequest, UnityEngine.Object loadedAsset, out UnityEngine.Object spawnedObject, out string error)
        {
            spawnedObject = null;
            error = "This is not implemented.";
            return false;
        }

        /// <summary>
        /// Initiates a new <see cref="ResourcePreloader"/> to preload unlimited count of given resource type.
        /// </summary>
        /// <remarks>
        /// Method is <see cref="ObsoleteAttribute">obsolete</see> because the asset type is not specified so no
        /// resources are preloaded.
        /// </remarks>
        /// <param name="name">The name of the preloader.</param>
        /// <param name="rules">The filter rules to use.</param>
        /// <param name="parent">The parent for the preloader.</param>
        /// <returns>The initiated component if it is possible during the play time, otherwise <c>null</c>.</returns>
        /// <exception cref="System.NotSupportedException">Always thrown.</exception>
        [System.Obsolete("Preload without specifying an asset type is deprecated and will preload nothing, please use the overload that specifies asset type.")]
        public static ResourcePreloader Preload(string name, ResourceManager.Rules.ResourceFilterRules rules, Transform parent)
        {
            throw new NotSupportedException("Preload without specifying an asset type will preload nothing, please use the overload that specifies asset type.");
        }

        /// <summary>
        /// Initiates a new <see cref="ResourcePreloader"/> to preload unlimited count of given resource type.
        /// </summary>
        /// <param name="name">The name of the preloader.</param>
        /// <param name="rules">The filter rules to use.</param>
        /// <param name="parent">The parent for the preloader.</param>
        /// <param name="assetType">The type of the asset to filter resource for.</param>
        /// <returns>The initiated component if it is possible during the play time, otherwise <c>null</c>.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <paramref name="name"/> or the <paramref name="rules"/> or the <paramref name="assetType"/> is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">The <paramref name="name"/> is empty.</exception>
        public static ResourcePreloader Preload(string name, ResourceManager.Rules.ResourceFilterRules rules, Transform parent, Type assetType)
        {
            return Preload(name, rules, parent, assetType, 0);
        }

        /// <summary>
        /// Initiates a new <see cref="ResourcePreloader"/> to preload up to given count of given resource type.
        /// </summary>
        /// <param name="name">The name of the preloader.</param>
        /// <param name="rules">The filter rules to use.</param>
        /// <param name="parent">The parent for the preloader.</param>
        /// <param name="assetType">The type of the asset to filter resource for.</param>
        /// <param name="maximumCount">
        /// The maximum count of resources to preload. Zero or negative means unlimited count. Be careful with this.
        /// </param>
        /// <returns>The initiated component if it is possible during the play time, otherwise <c>null</c>.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <paramref name="name"/> or the <paramref name="rules"/> or the <paramref name="assetType"/> is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">The <paramref name="name"/> is empty.</exception>
        public static ResourcePreloader Preload(string name, ResourceManager.Rules.ResourceFilterRules rules, Transform parent, Type assetType, int maximumCount)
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
            if (assetType == null)
            {
                throw new System.ArgumentNullException("assetType");
            }

            if (!Application.isPlaying)
            {
                return null;
            }

            // Create object
            var obj = new GameObject(name, typeof(ResourcePreloader));
            // Setup transform of the parent
            var transform = obj.transform;
            transform.SetParent(parent);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
            // Setup component
            var component = obj.GetComponent<ResourcePreloader>();
            component.Rules = rules;
            component.assetType = assetType;
            component.maximumCount = maximumCount;
            // Force respawn on component - this should already be active
            component.Respawn(false);

            // Return new component
            return component;
        }
    }
}
