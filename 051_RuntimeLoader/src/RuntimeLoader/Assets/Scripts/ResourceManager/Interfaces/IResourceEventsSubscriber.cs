/*
 * Callbacks a subscriber implements to learn each resource's load result, overall loading progress
 * and the moment all resources have loaded.
 */
using UnityEngine;
using ResourceManager.Components;

namespace ResourceManager.Events
{
	/// <summary>
	/// Resource manager event subscriber.
	/// </summary>
	public interface IResourceEventsSubscriber
	{
		void OnResourceLoaded(ResourceBehaviour behaviour, Resource resource, Transform parent, Object spawnedObject);
		void OnResourceFailedToLoad(ResourceBehaviour behaviour, Resource resource, Transform parent);
		void OnResourcesLoadingProgress(float progress);
		void OnAllResourcesLoaded();
	}
}
