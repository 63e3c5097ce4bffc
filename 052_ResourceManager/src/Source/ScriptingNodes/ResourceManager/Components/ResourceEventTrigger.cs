/*
 * Relays resource loading events into scripts. On enable, the receiver mode decides what the
 * component subscribes to: the ResourceBehaviours on its own game object, on it and its children,
 * on it and its parents, or the global ResourceEventManager. On disable, it unsubscribes from the
 * same set. Each IResourceEventsSubscriber callback is forwarded to every entry in eventReceivers.
 * Each entry looks up matching event nodes in its script's current stage, invokes them, then asks
 * the script to execute its triggers. The cached behaviours array links OnEnable to OnDisable.
 */
using CalmScript;
using ResourceManager.Events;
using System.Collections.Generic;
using UnityEngine;


namespace ResourceManager.ScriptingNodes
{
    [AddComponentMenu("SolvoVex/ResourceManager/Resource Event Trigger")]
    sealed class ResourceEventTrigger : MonoBehaviour, IResourceEventsSubscriber
    {
        /// <summary>
        /// Selects where OnEnable looks for ResourceBehaviour components. Any skips the lookup and
        /// subscribes to the global event manager instead.
        /// </summary>
        enum ReceiverMode
        {
            GameObject,
            GameObjectAndChildren,
            GameObjectAndParents,
            Any
        }

        [Tooltip("The receiver mode for this event trigger.")]
        [SerializeField] ReceiverMode receiverMode;

        /// <summary>
        /// Each entry wraps one script component. Callbacks reach the entries in list order.
        /// </summary>
        [SerializeField] internal List<EventEntry> eventReceivers;

        /// <summary>
        /// Holds the behaviours subscribed to in OnEnable. Null means the global manager was used,
        /// and OnDisable relies on this to undo the matching subscription.
        /// </summary>
        private Components.ResourceBehaviour[] resourceBehaviours;

        private ResourceEventTrigger()
        {
        }

        void OnEnable()
        {
            switch (this.receiverMode)
            {
                case ReceiverMode.GameObject:
                    this.resourceBehaviours = this.GetComponents<Components.ResourceBehaviour>();
                    break;

                // GetComponentsInChildren includes this game object itself and, by default, only
                // active children.
                case ReceiverMode.GameObjectAndChildren:
                    this.resourceBehaviours = this.GetComponentsInChildren<Components.ResourceBehaviour>();
                    break;

                // GetComponentsInParent also includes this game object itself.
                case ReceiverMode.GameObjectAndParents:
                    this.resourceBehaviours = this.GetComponentsInParent<Components.ResourceBehaviour>();
                    break;

                case ReceiverMode.Any:
                    this.resourceBehaviours = null;
                    break;
            }

            // A lookup that finds nothing returns an empty array, not null. That mode then
            // subscribes to nothing and does not fall back to the global manager. Behaviours added
            // after this point are not subscribed until the component is enabled again.
            if (this.resourceBehaviours != null)
            {
                for (int i = 0; i < this.resourceBehaviours.Length; ++i)
                {
                    this.resourceBehaviours[i].Subscribe(this);
                }
            }
            else
            {
                ResourceEventManager.Subscribe(this);
            }
        }

        void OnDisable()
        {
            // Uses the array cached in OnEnable rather than a fresh lookup, so exactly the
            // behaviours that were subscribed get unsubscribed.
            if (this.resourceBehaviours != null)
            {
                for (int i = 0; i < this.resourceBehaviours.Length; ++i)
                {
                    this.resourceBehaviours[i].Unsubscribe(this);
                }
                // Cleared so the next OnEnable does a new lookup.
                this.resourceBehaviours = null;
            }
            else
            {
                ResourceEventManager.Unsubscribe(this);
            }
        }

        [System.Serializable]
        internal class EventEntry
        {
            public ScriptComponent obj;

            /// <summary>
            /// Only ever set to true, so the stage is searched once per entry. Nodes or stage
            /// changes after that are not picked up.
            /// </summary>
            private bool hasCollectedEvents;

            private Script script;

            private OnResourceLoadedScriptEvent[] onLoadedEvents;
            private OnResourceFailedToLoadScriptEvent onFailedToLoadEvent;
            private OnResourcesLoadingProgressScriptEvent onProgressEvent;
            private OnAllResourcesLoadedScriptEvent onAllLoadedEvent;

            private void CollectEvents()
            {
                // Set before the lookup, so a missing component, script or stage is remembered as
                // having no events and is not retried.
                this.hasCollectedEvents = true;

                ScriptStage stage = null;

                if (this.obj != null)
                {
                    this.script = this.obj.Script;
                    if (this.script != null)
                    {
                        stage = this.script.CurrentStage;
                    }
                }
                else
                {
                    this.script = null;
                }

                if (stage != null)
                {
                    // Every loaded-event node in the stage is gathered, because each can carry its
                    // own type filter. The other three kinds use a single node each.
                    this.onLoadedEvents = stage.FindNodesOfType<OnResourceLoadedScriptEvent>();
                    this.onFailedToLoadEvent = stage.FindNodeOfType<OnResourceFailedToLoadScriptEvent>();
                    this.onProgressEvent = stage.FindNodeOfType<OnResourcesLoadingProgressScriptEvent>();
                    this.onAllLoadedEvent = stage.FindNodeOfType<OnAllResourcesLoadedScriptEvent>();
                }
                else
                {
                    this.onLoadedEvents = null;
                    this.onFailedToLoadEvent = null;
                    this.onProgressEvent = null;
                    this.onAllLoadedEvent = null;
                }
            }

            internal void OnResourceLoaded(Resource resource, Transform parent, Object spawnedObject)
            {
                if (this.hasCollectedEvents == false)
                {
                    this.CollectEvents();
                }

                // Triggers run once after all loaded-event nodes have been invoked, not once per
                // node. With no such nodes nothing runs.
                if (this.onLoadedEvents != null && this.onLoadedEvents.Length > 0)
                {
                    for (int i = 0; i < this.onLoadedEvents.Length; ++i)
                    {
                        this.onLoadedEvents[i].Invoke(resource, parent, spawnedObject);
                    }

                    if (this.script != null)
                    {
                        this.script.ExecuteTriggers();
                    }
                }
            }

            internal void OnResourceFailedToLoad(Resource resource, Transform parent)
            {
                if (this.hasCollectedEvents == false)
                {
                    this.CollectEvents();
                }

                // A stage without a failure node ignores this callback, and triggers are not
                // executed.
                if (this.onFailedToLoadEvent != null)
                {
                    this.onFailedToLoadEvent.Invoke(resource, parent);

                    if (this.script != null)
                    {
                        this.script.ExecuteTriggers();
                    }
                }
            }

            internal void OnResourcesLoadingProgress(float progress)
            {
                if (this.hasCollectedEvents == false)
                {
                    this.CollectEvents();
                }

                // Progress is passed to the single progress node found in the stage, and triggers
                // then run once for that update.
                if (this.onProgressEvent != null)
                {
                    this.onProgressEvent.Invoke(progress);

                    if (this.script != null)
                    {
                        this.script.ExecuteTriggers();
                    }
                }
            }

            internal void OnAllResourcesLoaded()
            {
                if (this.hasCollectedEvents == false)
                {
                    this.CollectEvents();
                }

                if (this.onAllLoadedEvent != null)
                {
                    this.onAllLoadedEvent.Invoke();

                    if (this.script != null)
                    {
                        this.script.ExecuteTriggers();
                    }
                }
            }
        }

        /// <summary>
        /// The sending behaviour is not passed on. Entries see only the resource, parent and
        /// spawned object.
        /// </summary>
        void IResourceEventsSubscriber.OnResourceLoaded(Components.ResourceBehaviour behaviour, Resource resource,
                Transform parent, Object spawnedObject)
        {
            // Count is read before the loop, so entries appended during a callback are not reached
            // in this pass.
            int count = this.eventReceivers.Count;
            for (int i = 0; i < count; ++i)
            {
                this.eventReceivers[i].OnResourceLoaded(resource, parent, spawnedObject);
            }
        }

        void IResourceEventsSubscriber.OnResourceFailedToLoad(Components.ResourceBehaviour behaviour,
                Resource resource, Transform parent)
        {
            int count = this.eventReceivers.Count;
            for (int i = 0; i < count; ++i)
            {
                this.eventReceivers[i].OnResourceFailedToLoad(resource, parent);
            }
        }

        void IResourceEventsSubscriber.OnResourcesLoadingProgress(float progress)
        {
            int count = this.eventReceivers.Count;
            for (int i = 0; i < count; ++i)
            {
                this.eventReceivers[i].OnResourcesLoadingProgress(progress);
            }
        }

        void IResourceEventsSubscriber.OnAllResourcesLoaded()
        {
            int count = this.eventReceivers.Count;
            for (int i = 0; i < count; ++i)
            {
                this.eventReceivers[i].OnAllResourcesLoaded();
            }
        }
    }
}
