/*
 * Wraps one process-wide broadcaster in static methods. Loading code inside the assembly raises
 * events through the internal On* methods, while outside code can only Subscribe and Unsubscribe.
 * Every call is forwarded unchanged to that shared broadcaster.
 */
using ResourceManager.Components;
using UnityEngine;

namespace ResourceManager.Events
{
    public static class ResourceEventManager
    {
        /// <summary>
        /// Created with the static class, so all subscriptions and all raised events go through
        /// this single instance for the life of the app domain.
        /// </summary>
        private static ResourceEventBroadcaster broadcaster = new ResourceEventBroadcaster();

        internal static void OnResourceLoaded(ResourceBehaviour behaviour, Resource resource, Transform parent,
                                              Object spawnedObject)
        {
            broadcaster.OnResourceLoaded(behaviour, resource, parent, spawnedObject);
        }

        internal static void OnResourceFailedToLoad(ResourceBehaviour behaviour, Resource resource, Transform parent)
        {
            broadcaster.OnResourceFailedToLoad(behaviour, resource, parent);
        }

        internal static void OnResourcesLoadingProgress(float progress)
        {
            broadcaster.OnResourcesLoadingProgress(progress);
        }

        internal static void OnAllResourcesLoaded()
        {
            broadcaster.OnAllResourcesLoaded();
        }

        public static void Subscribe(IResourceEventsSubscriber subscriber)
        {
            broadcaster.Subscribe(subscriber);
        }

        public static void Unsubscribe(IResourceEventsSubscriber subscriber)
        {
            broadcaster.Unsubscribe(subscriber);
        }
    }
}
