using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using ResourceManager.Events;
using ResourceManager.Rules;


namespace ResourceManager.Components
{
    /// <summary>
    /// Any class that derives from the resource behaviour class.
    /// </summary>
    public abstract class ResourceBehaviour : MonoBehaviour, IResourceReference
    {
        #region Fields

        /// <summary>
        /// Requests still in flight. Entries are removed as each completes or fails, so only
        /// pending ones are here. The first add registers this behaviour with ResourceStatus, and
        /// removing the last one unregisters it.
        /// </summary>
        private List<ResourceLoadRequest> loadRequests = new List<ResourceLoadRequest>();
        private List<Resource> referencedResources = new List<Resource>();
        private ResourceEventBroadcaster eventBroadcaster = new ResourceEventBroadcaster();
        /// <summary>
        /// Starts true because nothing is referenced yet. Respawn(false) only begins a load while
        /// this is true, so Start can trigger the first load.
        /// </summary>
        private bool isReleased = true;
        private bool isDone;
        /// <summary>
        /// Passed to the database on each pick. Release keeps it and only OnDestroy clears it, so a
        /// respawn still knows the previous pick.
        /// </summary>
        private Resource lastResource;

        [Tooltip("The filtering rules.")]
        [SerializeField]
        private ResourceFilterRules rules;

        [Tooltip("If the resources are assumed to be preloaded already.")]
        [SerializeField]
        private bool assumePreloaded;

        /// <summary>
        /// OnEnable runs before Start on the first enable. This flag keeps OnEnable from respawning
        /// until Start has done the first load.
        /// </summary>
        private bool hasStarted;
        private bool isSetup;
        private bool isDestroyed;
        /// <summary>
        /// Non-null only while LoadResources is running. Release stops it through this reference.
        /// </summary>
        private IEnumerator loadingRoutine;

        #endregion Fields


        #region Properties

        /// <summary>
        /// The type of asset that this behaviour will load (e.g. Sprite class), usually the same as the one specified on T.
        /// </summary>
        public abstract Type AssetType { get; }


        /// <summary>
        /// The filter rules.
        /// </summary>
        public ResourceFilterRules Rules
        {
            get { return rules; }
            set { rules = value; }
        }


        /// <summary>
        /// If the resources are assumed to be preloaded already.
        /// </summary>
        public bool AssumePreloaded
        {
            get { return assumePreloaded; }
            set { assumePreloaded = value; }
        }


        /// <summary>
        /// If the current load resource operation is done.
        /// </summary>
        public bool IsDone
        {
            get { return isDone; }
        }


        /// <summary>
        /// If it references any resources yet.
        /// </summary>
        /// <remarks>
        /// This is usually equal to checking "Resources.Count &gt; 0", unless the resources are pre-loaded.
        /// </remarks>
        public bool HasReferencedResources
        {
            // Turns true as soon as loading begins, before any resource has been picked, and stays
            // true until Release.
            get { return !isReleased; }
        }


        /// <summary>
        /// The number of resources referenced.
        /// </summary>
        /// <remarks>
        /// This is usually equal to checking "Resources.Count", unless the resources are pre-loaded.
        /// </remarks>
        public int ReferencedResourceCount
        {
            get { return referencedResources.Count; }
        }


        /// <summary>
        /// The referenced resources.
        /// </summary>
        public Resource[] ReferencedResources
        {
            // Returns a new array on every call, so changing it does not affect the behaviour.
            get { return referencedResources.ToArray(); }
        }


        /// <summary>
        /// The resource behaviour name.
        /// </summary>
        protected abstract string ResourceTypeName { get; }


        /// <summary>
        /// The current progress (zero to one) to load resources.
        /// </summary>
        public virtual float Progress
        {
            // Averages only the requests still pending, because finished ones have already been
            // removed. For example, requests at 0.5 and 1.0 give 0.75.
            get
            {
                float sum = 0.0f;
                int count = loadRequests.Count;

                for (int index = 0; index < count; ++index)
                {
                    sum += loadRequests[index].Progress;
                }

                // With no pending requests the loop adds nothing. This returns a fixed value
                // instead of dividing by zero.
                if (count == 0)
                    return isDone ? 1.0f : 0.0f;

                return sum / count;
            }
        }


        public virtual bool SupportsPreviews
        {
            get { return false; }
        }


        /// <summary>
        /// If the resource were released and cleaned up.
        /// </summary>
        protected bool IsReleased
        {
            get { return isReleased; }
        }


        protected virtual bool RespawnOnEnable
        {
            get { return false; }
        }


        protected virtual bool ReleaseOnDisable
        {
            get { return false; }
        }

        #endregion Properties


        #region Methods

        #region MonoBehaviour

        /// <summary>
        /// Start will never run before OnEnabled, even when the script is disabled at the beginning.
        /// </summary>
        protected void Start()
        {
            // I create this flag to force calling "OnSetup()" because Awake is too dangerous (it may run when both the game 
            // object and monobehaviour are inactive). Making this approach safer because the objects are disabled on start.
            if (!isSetup)
            {
                isSetup = true;
                OnSetup();
            }

            // Does nothing if a load is already running or resources are held, for example when
            // SpawnSprite called Respawn right after AddComponent.
            Respawn(false);
            // Set after the first Respawn, so an OnEnable fired earlier cannot start a second
            // load.
            hasStarted = true;
        }
        

        protected void OnEnable()
        {
            if (RespawnOnEnable && hasStarted)
            {
                Respawn(true);
            }
        }


        protected void OnDisable()
        {
            if (ReleaseOnDisable)
            {
                Release();
            }
        }


        /// <summary>
        /// The application is closing.
        /// </summary>
        protected void OnApplicationQuit()
        {
            // Runs the destroy path early. The isDestroyed guard then turns Unity's later
            // OnDestroy call into a no-op.
            OnDestroy();
        }


        /// <summary>
        /// If when the game object or monobehaviour is destroyed.
        /// </summary>
        protected void OnDestroy()
        {
            if (isDestroyed)
                return;

            isDestroyed = true;

            // OnDestroying runs only if OnSetup ran, so subclasses never tear down state they
            // never built.
            if (isSetup)
            {
                OnDestroying();
            }

            Release();
            lastResource = null;
        }


        /// <summary>
        /// Draws the gizmos.
        /// </summary>
        protected void OnDrawGizmos()
        {
            // The icon is drawn only in edit mode.
            if (!Application.isPlaying)
            {
                OnDrawResourceGizmos();
            }
        }

        #endregion MonoBehaviour


        private IEnumerator LoadResources()
        {
            isDone = false;
            // Must be cleared before LoadRoutine runs. Release returns early while this is true,
            // so it could not stop a load that had already started.
            isReleased = false;
            yield return LoadRoutine();

            // Release may have run while the nested routine was suspended, or from an event
            // handler it invoked. Stopping here means a released behaviour is never marked done.
            if (isReleased)
                yield break;

            yield return WaitForLoadRequests();

            if (isReleased)
                yield break;

            // Cleared before SetAsDone, so a later Release has no routine to stop.
            loadingRoutine = null;
            SetAsDone();
        }


        private IEnumerator WaitForLoadRequests()
        {
            // Count is re-read on every step, and the loop stops as soon as the behaviour is
            // released.
            for (int index = 0; index < loadRequests.Count && !isReleased; ++index)
            {
                yield return loadRequests[index];
            }
        }


        /// <summary>
        /// This method is called once to setup the behaviour after it was created.
        /// </summary>
        /// <remarks>
        /// It runs the first time that the behaviour is enabled. Ideally, use the OnEnable() method instead.
        /// </remarks>
        protected virtual void OnSetup()
        {
        }


        protected virtual void OnDestroying()
        {
        }


        /// <summary>
        /// Invokes that the loadRequest was loaded successfuly.
        /// </summary>
        /// <param name="loadRequest"></param>
        protected void OnLoaded(ResourceLoadRequest loadRequest, Transform parent, UnityEngine.Object spawnedObject)
        {
            // A null request is allowed. Events then report a null resource and nothing is
            // removed.
            Resource resource = loadRequest != null ? loadRequest.Resource : null;

            // Local subscribers are notified first, then the global manager. The request is
            // removed only after both have run.
            eventBroadcaster.OnResourceLoaded(this, resource, parent, spawnedObject);
            ResourceEventManager.OnResourceLoaded(this, resource, parent, spawnedObject);

            if (loadRequest != null)
            {
                RemoveLoadRequest(loadRequest);
            }
        }


        /// <summary>
        /// Invokes that the resource failed to load.
        /// </summary>
        /// <param name="loadRequest"></param>
        protected void OnFailedToLoad(ResourceLoadRequest loadRequest, Transform parent)
        {
            Resource resource = loadRequest != null ? loadRequest.Resource : null;

            eventBroadcaster.OnResourceFailedToLoad(this, resource, parent);
            ResourceEventManager.OnResourceFailedToLoad(this, resource, parent);

            if (loadRequest != null)
            {
                RemoveLoadRequest(loadRequest);
            }
        }


        protected virtual void OnSetupPreview(UnityEngine.Object previewAsset)
        {
        }


        protected virtual void OnDestroyPreview()
        {
        }


        protected virtual bool CanLoad(out string error)
        {
            error = null;
            return true;
        }


        protected abstract bool FinishLoadRequest(ResourceLoadRequest loadRequest, UnityEngine.Object loadedAsset, out UnityEngine.Object spawnedObject, out string error);


        /// <summary>
        /// Do not call this method directly. Override this method to start your session. Call SetAsDone() when the session is done.
        /// </summary>
        protected virtual IEnumerator LoadRoutine()
        {
            string error;

            if (!CanLoad(out error))
            {
                // No request exists yet, so the failure is reported with a null request and
                // CanLoad's message is logged.
                OnFailedToLoad(null, transform);
                Debug.LogErrorFormat(this, "Unable to load {0} resource for: {1}\nReason: {2}", ResourceTypeName, name, error);
                yield break;
            }

            ResourceLoadRequest loadRequest = LoadResourceAsync();

            if (loadRequest != null)
            {
                // Already-finished requests, such as preloaded ones, are handled without
                // suspending the routine.
                if (!loadRequest.IsDone)
                {
                    yield return loadRequest;
                }

                // An abort comes from Release, which has already cleared the requests. No loaded
                // or failed event is raised for it.
                if (loadRequest.IsAborted)
                    yield break;

                UnityEngine.Object loadedAsset = loadRequest.Asset;

                if (loadedAsset != null && !loadRequest.HasError)
                {
                    UnityEngine.Object spawnedObject;

                    if (FinishLoadRequest(loadRequest, loadedAsset, out spawnedObject, out error))
                    {
                        // A null spawnedObject means the asset was used directly, so the loaded
                        // asset itself is reported as spawned.
                        UnityEngine.Object instantiatedObj = spawnedObject ?? loadedAsset;
                        OnLoaded(loadRequest, transform, instantiatedObj);
                    }
                    else
                    {
                        OnFailedToLoad(loadRequest, transform);
                        Debug.LogErrorFormat(this, "Unable to load {0} resource: {1}\nReason: {2}", ResourceTypeName, loadRequest.Resource, error);
                    }
                }
                else if (loadRequest.HasError)
                {
                    OnFailedToLoad(loadRequest, transform);
                    Debug.LogErrorFormat(this, "Unable to load {0} resource: {1}\nReason: {2}", ResourceTypeName, loadRequest.Resource, loadRequest.Error);
                }
                else
                {
                    OnFailedToLoad(loadRequest, transform);
                    Debug.LogErrorFormat(this, "Unable to load {0} resource: {1}", ResourceTypeName, loadRequest.Resource);
                }
            }
            else
            {
                // Either no resource matched the filter or the picked resource returned no
                // request. This is logged as a warning, not an error.
                OnFailedToLoad(null, transform);
                Debug.LogWarningFormat(this, "Unable to find any {0} resource that matches the filter for: {1}", ResourceTypeName, name);
            }
        }


        /// <summary>
        /// Sets that the loading routine is done.
        /// </summary>
        protected void SetAsDone()
        {
            isDone = true;
        }


        /// <summary>
        /// Retrieves a resource respecting the filter rules and optionally whether the resources are already loaded or not.
        /// </summary>
        protected Resource GetResource()
        {
            Resource resource = ResourceDatabase.GetRandomResource(AssetType, rules, assumePreloaded, lastResource);

            // When no preloaded resource matches, the pick falls back to all resources.
            if (resource == null && assumePreloaded)
            {
                resource = ResourceDatabase.GetRandomResource(AssetType, rules, false, lastResource);
            }

            if (resource != null)
            {
                // Every pick adds one reference, which Release drops. Each pick also gets its own
                // list entry, so the two stay balanced.
                resource.AddReference(this);
                referencedResources.Add(resource);
                lastResource = resource;
            }

            return resource;
        }


        /// <summary>
        /// Retrieves a set of resources respecting the filter rules and optionally whether the resources are already loaded or not.
        /// </summary>
        /// <param name="count"></param>
        /// <param name="allowDuplicates"></param>
        /// <returns></returns>
        protected Resource[] GetResources(int count, bool allowDuplicates)
        {
            Resource[] resources = ResourceDatabase.GetRandomResources(AssetType, rules, count, allowDuplicates, assumePreloaded);

            // A null or empty result triggers the fallback to resources that are not preloaded.
            if (resources == null || resources.Length == 0)
            {
                if (assumePreloaded)
                {
                    resources = ResourceDatabase.GetRandomResources(AssetType, rules, count, allowDuplicates, false);
                }
            }

            if (resources != null)
            {
                // Duplicates get one reference per occurrence, matching the one release per entry
                // in Release. Elements must be non-null.
                for (int index = 0; index < resources.Length; ++index)
                {
                    Resource resource = resources[index];
                    resource.AddReference(this);
                    referencedResources.Add(resource);
                }
            }

            return resources;
        }


        /// <summary>
        /// Retrieves all resources respecting the filter rules and optionally whether the resources are already loaded or not.
        /// </summary>
        protected Resource[] GetAllResources()
        {
            Resource[] resources = ResourceDatabase.GetResources(AssetType, rules, assumePreloaded);

            if (resources == null || resources.Length == 0)
            {
                if (assumePreloaded)
                {
                    resources = ResourceDatabase.GetResources(AssetType, rules, false);
                }
            }

            if (resources != null)
            {
                for (int index = 0; index < resources.Length; ++index)
                {
                    Resource resource = resources[index];
                    resource.AddReference(this);
                    referencedResources.Add(resource);
                }
            }

            return resources;
        }

        #region Resource Loading

        /// <summary>
        /// Loads a resource of the desired type asynchronously.
        /// </summary>
        protected ResourceLoadRequest LoadResourceAsync()
        {
            ResourceLoadRequest loadRequest = null;
            Resource resource = GetResource();

            if (resource != null)
            {
                loadRequest = resource.LoadAsync(AssetType, assumePreloaded);

                if (loadRequest != null)
                {
                    AddLoadRequest(loadRequest);
                }
            }

            return loadRequest;
        }


        /// <summary>
        /// Loads resources of the desired type asynchronously.
        /// </summary>
        protected ResourceLoadRequest[] LoadResourcesAsync(int count, bool allowDuplicates)
        {
            Resource[] resources = GetResources(count, allowDuplicates);

            // Returns null when the database returned null, and an empty array when it returned an
            // empty one.
            if (resources == null)
            {
                return null;
            }
            else if (resources.Length == 0)
            {
                return new ResourceLoadRequest[0];
            }

            ResourceLoadRequest[] loadRequests = new ResourceLoadRequest[resources.Length];

            for (int index = 0; index < resources.Length; ++index)
            {
                // A null request is stored as null at its index, so the result always has the same
                // length as the resources. Callers must check each element.
                ResourceLoadRequest loadRequest = resources[index].LoadAsync(AssetType, assumePreloaded);

                if (loadRequest != null)
                {
                    AddLoadRequest(loadRequest);
                }

                loadRequests[index] = loadRequest;
            }

            return loadRequests;
        }


        /// <summary>
        /// Loads all resources of the desired type asynchronously.
        /// </summary>
        protected ResourceLoadRequest[] LoadAllResourcesAsync()
        {
            Resource[] resources = GetAllResources();

            if (resources == null)
            {
                return null;
            }
            else if (resources.Length == 0)
            {
                return new ResourceLoadRequest[0];
            }

            ResourceLoadRequest[] loadRequests = new ResourceLoadRequest[resources.Length];

            for (int index = 0; index < resources.Length; ++index)
            {
                ResourceLoadRequest loadRequest = resources[index].LoadAsync(AssetType, assumePreloaded);

                if (loadRequest != null)
                {
                    AddLoadRequest(loadRequest);
                }

                loadRequests[index] = loadRequest;
            }

            return loadRequests;
        }

        #endregion Resource Loading

        protected void AddLoadRequest(ResourceLoadRequest loadRequest)
        {
            if (loadRequest == null)
                throw new ArgumentNullException("loadRequest");

            // Duplicate adds are ignored, and registration happens only on the first pending
            // request.
            if (!loadRequests.Contains(loadRequest))
            {
                if (loadRequests.Count == 0)
                {
                    ResourceStatus.AddLoadingBehaviour(this);
                }

                loadRequests.Add(loadRequest);
            }
        }


        protected void RemoveLoadRequest(ResourceLoadRequest loadRequest)
        {
            if (loadRequest == null)
                throw new ArgumentNullException("loadRequest");

            // Unknown requests are ignored. The behaviour is unregistered only when the last
            // pending request leaves.
            if (loadRequests.Remove(loadRequest) && loadRequests.Count == 0)
            {
                ResourceStatus.RemoveLoadingBehaviour(this);
            }
        }


        protected virtual void OnDrawResourceGizmos()
        {
            DrawGizmoIcon(transform.position);
        }


        /// <summary>
        /// Draws the Resource Manager gizmo icon on the position.
        /// </summary>
        /// <remarks>
        /// This method only works if it is called within the OnDrawGizmos() method.
        /// </remarks>
        /// <param name="position"></param>
        protected void DrawGizmoIcon(Vector3 position)
        {
            Gizmos.DrawIcon(position, "resourcecomponent", true);
        }


        #region Utilities

        internal void SetupPreview(UnityEngine.Object previewAsset)
        {
            OnSetupPreview(previewAsset);
        }


        internal void DestroyPreview()
        {
            OnDestroyPreview();
        }

        #endregion Utilities


        #region Public Methods

        /// <summary>
        /// Releases the resources resulting from destroying GameObjects, releasing pooled objects in another pool system, etc.
        /// </summary>
        public void Release()
        {
            // Repeated calls do nothing until the next load begins.
            if (isReleased)
                return;

            // The routine is stopped before any state is reset, so it cannot keep running on
            // cleared lists.
            if (loadingRoutine != null)
            {
                StopCoroutine(loadingRoutine);
                loadingRoutine = null;
            }

            isReleased = true;
            isDone = false;

            for (int index = 0, count = loadRequests.Count; index < count; ++index)
            {
                loadRequests[index].Abort();
            }

            loadRequests.Clear();
            // Called even if no request was pending.
            ResourceStatus.RemoveLoadingBehaviour(this);

            for (int index = 0, count = referencedResources.Count; index < count; ++index)
            {
                // Releases one reference per entry, balancing each AddReference, including
                // duplicates.
                referencedResources[index].ReleaseReference(this);
            }

            referencedResources.Clear();
            // Runs last, after all references have been dropped.
            OnReleased();
        }


        /// <summary>
        /// Spawns the resources.
        /// </summary>
        /// <param name="releaseFirst">
        /// If true, release all resources first, otherwise never release, only spawn if it wasn't spawned before.
        /// </param>
        public void Respawn(bool releaseFirst = true)
        {
            // Unity cannot start coroutines on an inactive object, so the call is refused with a
            // warning.
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Unable to respawn disabled resource behaviours.", this);
                return;
            }

            // Without releaseFirst this is a no-op while anything is loading or loaded.
            if (!releaseFirst)
            {
                if (!isReleased || loadingRoutine != null)
                    return;
            }

            // Covers a Respawn that arrives before Start, so OnSetup still runs exactly once.
            if (!isSetup)
            {
                isSetup = true;
                OnSetup();
            }

            // Does nothing if already released.
            Release();
            loadingRoutine = LoadResources();
            StartCoroutine(loadingRoutine);
        }


        #region Events

        public void Subscribe(IResourceEventsSubscriber subscriber)
        {
            eventBroadcaster.Subscribe(subscriber);
        }


        public void Unsubscribe(IResourceEventsSubscriber subscriber)
        {
            eventBroadcaster.Unsubscribe(subscriber);
        }

        #endregion Events


        /// <summary>
        /// Releases externally allocated objects.
        /// </summary>
        protected abstract void OnReleased();

        #endregion Public Methods

        #endregion Methods


        #region IResourceReference

        /// <summary>
        /// Gets the game object.
        /// </summary>
        GameObject IResourceReference.GameObject
        {
            get { return gameObject; }
        }

        /// <summary>
        /// Gets the game object instance ID.
        /// </summary>
        int IResourceReference.InstanceID
        {
            get { return GetInstanceID(); }
        }


        /// <summary>
        /// Gets a resource at a given index.
        /// </summary>
        public Resource GetReferencedResource(int index)
        {
            // An index outside the list throws ArgumentOutOfRangeException.
            return referencedResources[index];
        }

        #endregion IResourceReference
    }
}
