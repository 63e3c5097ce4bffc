using ResourceManager.Components;
using ResourceManager.Events;
using System;
using UnityEngine;

namespace InputModule.ResourceManager
{
    [AddComponentMenu("SolvoVex/Input/Input Resource Collider")]
    [RequireComponent(typeof(InputComponent))]
    [DisallowMultipleComponent]
    /// <summary>
    /// <para>The InputResourceCollider component is used to automatically construct appropriate input colliders using the collider(s) on the loaded resource.</para>
    /// 
    /// <para>It creates colliders on the same GameObject as it itself is on, and can be part of a hierarchy of ResourceBehaviour components anywhere in the parent hierarchy.</para>
    /// </summary>
    public class InputResourceCollider : MonoBehaviour, IResourceEventsSubscriber
    {
        /// <summary>
        /// Multiplier for the size of the newly constructed input collider.
        /// </summary>
        private const float ColliderSizeIncrease = 1.5f;

        #region Public resource behaviour component

        [SerializeField]
        [Tooltip("If a ResourceBehaviour component is set, the InputResourceCollider component will only fetch colliders from the resource spawned by that specific component.")]
        /// <summary>
        /// The resource behaviour component instance that the input resource collider will subscribe to.
        /// <para>If this is null, the input resource collider will subscribe to all spawned resources, and base its creation of input colliders on the last spawned resource.</para>
        /// </summary>
        private ResourceBehaviour resourceComponent;

        #endregion

        /// <summary>
        /// <para>Load in collider from given resource object instantiated in Resource Manager.</para>
        /// <para>
        /// Create the appropriate input collider on the given input object.</para>
        /// </summary>
        /// <param name="spawnedResourceObject"></param>
        public static bool CreateInputCollider(GameObject spawnedResourceObject, GameObject inputObject)
        {
            // First check if resource is 3D
            Collider resourceCollider = spawnedResourceObject.GetComponent<Collider>();

            // 3D is checked first, so a resource root carrying both kinds gets a 3D input
            // collider. Only the first collider on the root object is read; colliders on its
            // children are ignored.
            if (resourceCollider != null)
            {
                return CreateInputCollider3D(resourceCollider, inputObject);
            }

            // Otherwise check if it's 2D
            Collider2D collider2D = spawnedResourceObject.GetComponent<Collider2D>();

            if (collider2D != null)
            {
                return CreateInputCollider2D(collider2D, inputObject);
            }

            // Finally if no collider was found, print a warning
            Debug.LogWarningFormat(spawnedResourceObject,
                "The spawned resource had no collider, the input collider will not be able to adapt to the spawned resource.");

            // Clear input collider of all previous colliders
            ClearAllExistingInputCollidersOn(inputObject);

            // Create the fallback box collider input collider
            var inputCollider = (Collider)inputObject.AddComponent<BoxCollider>();
            // The fallback box keeps its default size. Returning false tells the caller that the
            // input collider did not adapt to the resource.
            inputCollider.isTrigger = true;

            return false;
        }

        #region IResourceEventsSubscriber interface

        /// <summary>
        /// Only successful loads change the input collider. Progress, failure and completion are
        /// ignored.
        /// </summary>
        void IResourceEventsSubscriber.OnAllResourcesLoaded() { }

        void IResourceEventsSubscriber.OnResourceFailedToLoad(ResourceBehaviour behaviour, global::ResourceManager.Resource resource, Transform parent) { }

        void IResourceEventsSubscriber.OnResourcesLoadingProgress(float progress) { }

        void IResourceEventsSubscriber.OnResourceLoaded(ResourceBehaviour behaviour, global::ResourceManager.Resource resource, Transform parent, UnityEngine.Object spawnedObject)
        {
            // If the parent of the spawned object is this transform or a child of it (e.g. part of the given hierarchy), then a resource was loaded into our context
            if (parent == transform || parent.IsChildOf(transform))
            {
                // If the resource object component field is empty, check every spawned resource. Otherwise check only if the component is the specific one
                if (resourceComponent == null || resourceComponent.Equals(behaviour))
                {
                    GameObject spawnedGameObject = spawnedObject as GameObject;

                    // A spawned object that is not a GameObject is ignored, and any existing input
                    // colliders stay as they are.
                    if (spawnedGameObject == null)
                    {
                        return;
                    }

                    // The collider is always built on this component's own GameObject. The success
                    // result is not used here.
                    CreateInputCollider(spawnedGameObject, gameObject);
                }
                // Otherwise check whether the supplied component belongs to our transform hierarchy at all.
                else if (resourceComponent.transform != transform && !resourceComponent.transform.IsChildOf(transform))
                {
                    // This is logged on every load in this hierarchy from another behaviour, for
                    // as long as the assigned component sits outside it.
                    Debug.LogErrorFormat(gameObject, "The given resource component on InputResourceCollider does not belong to this transform hierarchy, an input collider will never be able to be created.");
                }
            }
        }

        #endregion

        /// <summary>
        /// Load in collider from a resource object instantiated in Resource Manager.
        /// 
        /// Construct an appropriate input collider on the given input object.
        /// </summary>
        /// <param name="resourceCollider"></param>
        private static bool CreateInputCollider3D(Collider resourceCollider, GameObject inputObject)
        {
            // Clear input collider of all previous colliders
            ClearAllExistingInputCollidersOn(inputObject);

            Collider newInputCollider = null;

            // Any other collider type, including MeshCollider, falls through to the fallback box.
            if (resourceCollider is BoxCollider)
            {
                // Center and size are in the resource collider's local space but are applied in
                // inputObject's local space. They line up only when both transforms match in
                // position, rotation and scale.
                newInputCollider = inputObject.AddComponent<BoxCollider>();
                // The size is scaled about the unchanged center, e.g. a 2 x 1 x 1 box becomes 3 x
                // 1.5 x 1.5 around the same point.
                var boxResourceCollider = resourceCollider as BoxCollider;
                (newInputCollider as BoxCollider).center = boxResourceCollider.center;
                (newInputCollider as BoxCollider).size = boxResourceCollider.size * ColliderSizeIncrease;
            }

            else if (resourceCollider is SphereCollider)
            {
                newInputCollider = inputObject.AddComponent<SphereCollider>();
                var sphereResourceCollider = resourceCollider as SphereCollider;
                (newInputCollider as SphereCollider).center = sphereResourceCollider.center;
                (newInputCollider as SphereCollider).radius = sphereResourceCollider.radius * ColliderSizeIncrease;
            }

            else if (resourceCollider is CapsuleCollider)
            {
                // Radius and height are scaled by the same factor, e.g. radius 0.5 and height 2
                // become 0.75 and 3. The capsule keeps its proportions, and height stays at least
                // twice the radius if it was before.
                newInputCollider = inputObject.AddComponent<CapsuleCollider>();
                var capsuleCollider = resourceCollider as CapsuleCollider;
                (newInputCollider as CapsuleCollider).center = capsuleCollider.center;
                (newInputCollider as CapsuleCollider).radius = capsuleCollider.radius * ColliderSizeIncrease;
                (newInputCollider as CapsuleCollider).height = capsuleCollider.height * ColliderSizeIncrease;
                (newInputCollider as CapsuleCollider).direction = capsuleCollider.direction;
            }

            else
            {
                Debug.LogWarningFormat(inputObject,
                    "Collider type {0} is unsupported by InputResourceCollider, the input collider will not be able to adapt to the spawned resource.",
                    resourceCollider.GetType());

                // Create the fallback box collider input collider
                newInputCollider = inputObject.AddComponent<BoxCollider>();
                newInputCollider.isTrigger = true;

                return false;
            }

            // Wait until all types are done to set trigger - if the component settings are copied, trigger may be altered
            newInputCollider.isTrigger = true;

            return true;
        }

        /// <summary>
        /// Load in a collider from the given resource object instantiated in ResourceManager.
        /// 
        /// Construct an appropriate input collider on the given input object.
        /// </summary>
        /// <param name="resourceCollider"></param>
        private static bool CreateInputCollider2D(Collider2D resourceCollider, GameObject inputObject)
        {
            ClearAllExistingInputCollidersOn(inputObject);

            Collider2D newInputCollider = null;

            // Any other 2D type, including polygon and edge colliders, falls through to the
            // fallback box.
            if (resourceCollider is BoxCollider2D)
            {
                newInputCollider = inputObject.AddComponent<BoxCollider2D>();
                var boxResourceCollider2D = resourceCollider as BoxCollider2D;
                (newInputCollider as BoxCollider2D).offset = boxResourceCollider2D.offset;
                (newInputCollider as BoxCollider2D).size = boxResourceCollider2D.size * ColliderSizeIncrease;
            }

            else if (resourceCollider is CircleCollider2D)
            {
                newInputCollider = inputObject.AddComponent<CircleCollider2D>();
                var circleResourceCollider2D = resourceCollider as CircleCollider2D;
                (newInputCollider as CircleCollider2D).offset = circleResourceCollider2D.offset;
                (newInputCollider as CircleCollider2D).radius = circleResourceCollider2D.radius * ColliderSizeIncrease;
            }

            else if (resourceCollider is CapsuleCollider2D)
            {
                // Size scales both axes, e.g. 1 x 2 becomes 1.5 x 3, and the direction is copied
                // so the capsule keeps its orientation.
                newInputCollider = inputObject.AddComponent<CapsuleCollider2D>();
                var capsuleResourceCollider2D = resourceCollider as CapsuleCollider2D;
                (newInputCollider as CapsuleCollider2D).offset = capsuleResourceCollider2D.offset;
                (newInputCollider as CapsuleCollider2D).size = capsuleResourceCollider2D.size * ColliderSizeIncrease;
                (newInputCollider as CapsuleCollider2D).direction = capsuleResourceCollider2D.direction;
            }

            else
            {
                Debug.LogWarningFormat(inputObject,
                    "Collider type {0} on the spawned resource is unsupported by InputResourceCollider, the input collider will not be able to adapt to the spawned resource.",
                    resourceCollider.GetType());

                // Create the fallback box collider input collider
                newInputCollider = inputObject.AddComponent<BoxCollider2D>();
                newInputCollider.isTrigger = true;

                return false;
            }

            // Wait until all types are done to set trigger - if the component settings are copied, trigger may be altered
            newInputCollider.isTrigger = true;

            return true;
        }

        /// <summary>
        /// Clear the given gameobject of attached input colliders.
        /// </summary>
        /// <param name="gameObject"></param>
        private static void ClearAllExistingInputCollidersOn(GameObject gameObject)
        {
            Collider[] colliders = gameObject.GetComponents<Collider>();

            if (colliders != null)
            {
                for (int i = 0; i < colliders.Length; i++)
                {
                    // Unity's Destroy is deferred to the end of the frame, so the old colliders
                    // still exist alongside the new one until then. This removes every Collider on
                    // the object, not only ones this component created.
                    Destroy(colliders[i]);
                    colliders[i] = null;
                }

                colliders = null;
            }

            // 2D colliders are cleared too, so switching a resource between 3D and 2D never leaves
            // a collider of the other kind behind.
            Collider2D[] collider2Ds = gameObject.GetComponents<Collider2D>();

            if (collider2Ds != null)
            {
                for (int i = 0; i < collider2Ds.Length; i++)
                {
                    Destroy(collider2Ds[i]);
                    collider2Ds[i] = null;
                }

                collider2Ds = null;
            }
        }

        #region Component methods

        /// <summary>
        /// Subscribing in Awake rather than OnEnable means loads are still handled while the
        /// component is disabled.
        /// </summary>
        void Awake()
        {
            // Subscribe to resource events - resource loaded event is most important here.
            ResourceEventManager.Subscribe(this);
        }

        /// <summary>
        /// Unsubscribing here stops the event manager from calling back into a destroyed component.
        /// </summary>
        void OnDestroy()
        {
            // Unsubscribe to resource events.
            ResourceEventManager.Unsubscribe(this);
        }

        #endregion
    }
}
