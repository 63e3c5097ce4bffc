/*
 * Fans resource-loading events out to every registered subscriber. Each internal On* method calls
 * the matching callback on each subscriber in the order they subscribed. Subscribe and Unsubscribe
 * maintain that list and never hold the same instance twice.
 */
using System;
using System.Collections.Generic;
using ResourceManager.Components;
using UnityEngine;

namespace ResourceManager.Events
{
    internal sealed class ResourceEventBroadcaster
    {
        /// <summary>
        /// Kept in subscription order. Because Subscribe checks Contains first, each instance
        /// appears at most once and so receives each event once.
        /// </summary>
        private List<IResourceEventsSubscriber> subscriberList = new List<IResourceEventsSubscriber>();

        internal void OnResourceLoaded(ResourceBehaviour behaviour, Resource resource, Transform parent,
                                       UnityEngine.Object spawnedObject)
        {
            // Count is re-read on every pass, so a subscriber added during dispatch is appended
            // and still called in this same pass.
            for (int i = 0; i < subscriberList.Count; i++)
            {
                subscriberList[i].OnResourceLoaded(behaviour, resource, parent, spawnedObject);
            }
        }

        internal void OnResourceFailedToLoad(ResourceBehaviour behaviour, Resource resource, Transform parent)
        {
            for (int i = 0; i < subscriberList.Count; i++)
            {
                subscriberList[i].OnResourceFailedToLoad(behaviour, resource, parent);
            }
        }

        internal void OnResourcesLoadingProgress(float progress)
        {
            for (int i = 0; i < subscriberList.Count; i++)
            {
                subscriberList[i].OnResourcesLoadingProgress(progress);
            }
        }

        internal void OnAllResourcesLoaded()
        {
            for (int i = 0; i < subscriberList.Count; i++)
            {
                subscriberList[i].OnAllResourcesLoaded();
            }
        }

        public void Subscribe(IResourceEventsSubscriber subscriber)
        {
            if (subscriber == null)
                throw new ArgumentNullException("subscriber");

            // A repeated registration is ignored, so one Unsubscribe call is enough to remove a
            // subscriber even if it subscribed twice.
            if (!subscriberList.Contains(subscriber))
            {
                subscriberList.Add(subscriber);
            }
        }

        public void Unsubscribe(IResourceEventsSubscriber subscriber)
        {
            if (subscriber == null)
                throw new ArgumentNullException("subscriber");

            // Removing an instance that was never subscribed changes nothing.
            subscriberList.Remove(subscriber);
        }
    }
}
