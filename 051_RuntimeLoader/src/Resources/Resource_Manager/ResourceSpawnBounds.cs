/*
 * Rescales and repositions prefab resources spawned under this transform so they fit a cube of
 * edge length size centred on it. The component registers for resource events in Awake and
 * unregisters in OnDestroy. Of the four callbacks, only OnResourceLoaded does any work. That
 * handler filters events by hierarchy, by behaviour type and by the optional resourceComponent. It
 * then measures the spawned object's combined renderer bounds, scales the object, measures again,
 * moves it according to the chosen Positioning and raises OnFinishedSpawning.
 */
using System;
using ResourceManager.Events;
using UnityEngine;

namespace ResourceManager.Components
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(ResourceBehaviour))]
    [AddComponentMenu("Driftwood Games/Resource Manager/Resource Prefab Spawn Bounds")]
    public sealed class ResourcePrefabSpawnBounds : MonoBehaviour, IResourceEventsSubscriber
    {
        public delegate void FinishedSpawningDelegate();

        /// <summary>
        /// Where the scaled resource is moved. None leaves it where it spawned. Center puts its
        /// bounds centre on this transform. Bottom puts the bottom centre of its bounds on the
        /// centre of the cube's bottom face.
        /// </summary>
        public enum Positioning
        {
            None = 0,
            Center = 1,
            Bottom = 2
        }

        /// <summary>
        /// Edge length of the target cube in world units. The inspector limits it to 0.1 to 50, but
        /// the Size setter accepts any value.
        /// </summary>
        [SerializeField]
        [Range(0.1f, 50.0f)]
        [Tooltip("The size in Unity units to scale the resource to.")]
        private float size = 1.0f;

        [SerializeField]
        [Tooltip("If centering is selected, the resource will be centered within the spawn bounds. If bottom, the resource will be placed at the bottom of the bounds.")]
        private Positioning positionInBounds = Positioning.Center;

        [SerializeField]
        [Tooltip("If a ResourceBehaviour component is set, the spawn bounds will only affect the resource(s) spawned by that specific component.")]
        private ResourceBehaviour resourceComponent;
        
        /// <summary>
        /// Invoked once for each loaded resource that this component has scaled and positioned.
        /// </summary>
        private FinishedSpawningDelegate onFinishedSpawning;

        internal ResourceBehaviour ResourceComponent
        {
            get
            {
                return resourceComponent;
            }
            set
            {
                resourceComponent = value;
            }
        }

        internal float Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }

        internal Positioning PositionInBounds
        {
            get
            {
                return positionInBounds;
            }
            set
            {
                positionInBounds = value;
            }
        }

        public event FinishedSpawningDelegate OnFinishedSpawning
        {
            add
            {
                onFinishedSpawning += value;
            }

            remove
            {
                onFinishedSpawning -= value;
            }
        }

        void IResourceEventsSubscriber.OnAllResourcesLoaded()
        {
        }

        void IResourceEventsSubscriber.OnResourceFailedToLoad(ResourceBehaviour behaviour, Resource resource, Transform parent)
        {
        }

        void IResourceEventsSubscriber.OnResourceLoaded(ResourceBehaviour behaviour, Resource resource, Transform parent, UnityEngine.Object spawnedObject)
        {
            // Only resources whose parent is this transform or one of its descendants are handled.
            if(parent != transform && !parent.IsChildOf(transform))
            {
                return;
            }

            // Resources loaded by other behaviour types are left untouched.
            if(!(behaviour is ResourcePrefab) && !(behaviour is ResourcePrefabGroup))
            {
                return;
            }

            GameObject spawnedGameObject = spawnedObject as GameObject;

            if (spawnedGameObject == null)
            {
                Debug.LogWarningFormat(spawnedObject, "The spawned resource was not a game object, unable to apply spawn bounds.");
                return;
            }

            Renderer[] resourceRenderers = spawnedGameObject.GetComponentsInChildren<Renderer>();

            if (resourceRenderers == null || resourceRenderers.Length == 0)
            {
                Debug.LogWarningFormat(spawnedGameObject, "The spawned resource had no renderers, unable to apply spawn bounds.");
                return;
            }

            // With no resourceComponent set, every matching prefab load in this hierarchy is
            // handled. Otherwise only loads coming from that component are handled.
            if (resourceComponent == null || resourceComponent.Equals(behaviour))
            {
                Bounds totalBounds = GetTotalResourceBounds(resourceRenderers);
                ScaleResource(spawnedGameObject, totalBounds);

                if (positionInBounds != Positioning.None)
                {
                    // Renderer bounds are in world space and already reflect the new scale, so
                    // they are measured again before positioning.
                    totalBounds = GetTotalResourceBounds(resourceRenderers);
                    PositionResource(spawnedGameObject, totalBounds);
                }

                if (onFinishedSpawning != null)
                {
                    onFinishedSpawning();
                }
            }
            else
            {
                // Loads from any other behaviour are ignored. An error is logged only when the
                // configured component lies outside this hierarchy.
                if (resourceComponent.transform != transform && !resourceComponent.transform.IsChildOf(transform))
                {
                    Debug.LogErrorFormat(gameObject, "The given resource component on ResourceSpawnBounds does not belong to this transform hierarchy, unable to apply spawn bounds.");
                    return;
                }
            }
        }

        void IResourceEventsSubscriber.OnResourcesLoadingProgress(float progress)
        {
        }

        /// <summary>
        /// Gets the total bounds of the given resource.
        /// </summary>
        /// <param name="resourceRenderers">The renderers to extract the total bounds from.</param>
        /// <returns>The bounds encapsulating all of the given renderers.</returns>
        private Bounds GetTotalResourceBounds(Renderer[] resourceRenderers)
        {
            // Starts from the first renderer, so the array must hold at least one. The caller
            // returns early when the array is empty.
            Bounds totalBounds = resourceRenderers[0].bounds;
            for (int i = 1; i < resourceRenderers.Length; i++)
            {
                totalBounds.Encapsulate(resourceRenderers[i].bounds);
            }

            return totalBounds;
        }

        /// <summary>
        /// Scales the given resource to the given bounds size component.
        /// </summary>
        /// <param name="spawnedGameObject">The game object to scale.</param>
        /// <param name="resourceBounds">The bounds of the resource to scale to.</param>
        private void ScaleResource(GameObject spawnedGameObject, Bounds resourceBounds)
        {
            Vector3 scaleFactors = Vector3.one;
            // If the bounds are zero in all three axes, the factors stay at one and the scale is
            // unchanged. If only one axis is zero and size is positive, that division gives
            // positive infinity, so Min picks the smallest of the other two axes.
            if(!resourceBounds.size.Equals(Vector3.zero))
            {
                scaleFactors.x = size / resourceBounds.size.x;
                scaleFactors.y = size / resourceBounds.size.y;
                scaleFactors.z = size / resourceBounds.size.z;
            }

            // Taking the smallest factor keeps proportions and fits the largest dimension. For
            // example, with size 1 and bounds of 2 by 4 by 1, the factors are 0.5, 0.25 and 1. The
            // object is scaled by 0.25, so its 4-unit height becomes 1.
            float scaleFactor = Mathf.Min(scaleFactors.x, scaleFactors.y, scaleFactors.z);
            // Multiplies the existing local scale, so any scale the prefab already had is kept in
            // proportion.
            spawnedGameObject.transform.localScale *= scaleFactor;
        }

        /// <summary>
        /// Positions the resource from the inspector stored configuration.
        /// </summary>
        /// <param name="spawnedGameObject">The game object representing the resource to position.</param>
        /// <param name="resourceBounds">The resource bounds of the given resource.</param>
        private void PositionResource(GameObject spawnedGameObject, Bounds resourceBounds)
        {
            if(positionInBounds == Positioning.Center)
            {
                // Moves the object by the gap between this transform and the bounds centre, which
                // also works when the pivot is not at the centre.
                Vector3 positionOffset = transform.position - resourceBounds.center;
                spawnedGameObject.transform.position = spawnedGameObject.transform.position + positionOffset;
            }
            else if(positionInBounds == Positioning.Bottom)
            {
                Vector3 resourceCenter = resourceBounds.center;
                Vector3 mostBottomResourcePoint = new Vector3(resourceCenter.x, resourceCenter.y - resourceBounds.extents.y, resourceCenter.z);
                // Offset from the bounds' bottom centre to the object's pivot. It is kept so the
                // pivot ends up the same distance from the new bottom point.
                Vector3 currentResourceOffset = spawnedGameObject.transform.position - mostBottomResourcePoint;

                Vector3 boundsTransformPosition = transform.position;
                Vector3 newCenterPosition = new Vector3(boundsTransformPosition.x, boundsTransformPosition.y - (size * 0.5f), boundsTransformPosition.z);
                Vector3 offsetFromNewBottom = newCenterPosition - spawnedGameObject.transform.position;

                // This reduces to the target bottom point plus the pivot offset. For example, with
                // this transform at the origin and size 2, the target is (0, -1, 0). An object at
                // (0, 5, 0) with bounds centre (0, 5.5, 0) and extents.y of 0.5 has its bottom at
                // (0, 5, 0) and a zero offset, so it moves to (0, -1, 0).
                spawnedGameObject.transform.position = spawnedGameObject.transform.position + offsetFromNewBottom + currentResourceOffset;
            }
        }

        private void Awake()
        {
            // Registers for resource callbacks. OnDestroy removes the registration.
            ResourceEventManager.Subscribe(this);
        }

        private void OnDestroy()
        {
            ResourceEventManager.Unsubscribe(this);
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.white;
            // Draws the cube that the Center and Bottom modes target: it is centred on this
            // transform with edge length size.
            Gizmos.DrawWireCube(transform.position, new Vector3(size, size, size));
        }
    }
}
