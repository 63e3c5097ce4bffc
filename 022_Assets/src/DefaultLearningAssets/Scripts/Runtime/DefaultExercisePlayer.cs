using ResourceManager.Components;
using ResourceManager.Events;
using UnityEngine;

namespace LearningLibrary
{
    public class DefaultExercisePlayer : MonoBehaviour, IResourceEventsSubscriber
    {
        [SerializeField] private GameObject loadingScreen;

        private void OnEnable()
        {
            // Subscribe to resource events in order to implement a loading screen.
            ResourceEventManager.Subscribe(this);
        }

        private void OnDisable()
        {
            // Unsubscribe when we don't need to listen to resource events anymore.
            ResourceEventManager.Unsubscribe(this);
        }

        #region IResourceEventsSubscriber

        void IResourceEventsSubscriber.OnResourceLoaded(ResourceBehaviour behaviour, ResourceManager.Resource resource, Transform parent, Object spawnedObject)
        {
            // Do nothing.
        }

        void IResourceEventsSubscriber.OnResourceFailedToLoad(ResourceBehaviour behaviour, ResourceManager.Resource resource, Transform parent)
        {
            // Do nothing.
        }

        void IResourceEventsSubscriber.OnResourcesLoadingProgress(float progress)
        {
            // Update the loading screen progress here, if you want to implement a progress bar.
        }

        void IResourceEventsSubscriber.OnAllResourcesLoaded()
        {
            // Hide the loading screen.
            if (loadingScreen != null)
            {
                loadingScreen.SetActive(false);
            }
        }

        #endregion
    }
}
