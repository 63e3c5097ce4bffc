using UnityEngine;
using System.Collections.Generic;
using CalmScript;

using Movement.Components;
using InputModule.Movement.Components;
using InputModule.Movement.ScriptingNodes.Events;

namespace InputModule.Movement.ScriptingNodes.Components
{
    /// <summary>
    /// Component that should be added to a game object with <see cref="InteractiveObjectJumper"/> components, with any module/jump-node-sequence added,
    /// to trigger Script events when any of the jumps finish.
    /// Requires <see cref="TransformJumper"/> because <see cref="InteractiveObjectJumper"/> requires it anyway, so this way we can easily handle it here.
    /// </summary>
    [RequireComponent(typeof(TransformJumper))]
    [AddComponentMenu("Example Studio/Input/Jump Script Event Trigger")]
    internal class JumpScriptEventTrigger : MonoBehaviour
    {
        /// <summary>
        /// The script components to send events to.
        /// </summary>
        [SerializeField]
        [Tooltip("The script components to send events to.")]
        List<ScriptComponent> eventReceivers;

        #region Fields

        /// <summary>
        /// The array of jump components that this component listens to (on the same game object as this component).
        /// </summary>
        InteractiveObjectJumper[] jumpComponents;

        /// <summary>
        /// The list of finished jump event nodes to invoke when a jump finishes.
        /// </summary>
        List<FinishedJumpScriptEvent> finishedJumpEventNodes = new List<FinishedJumpScriptEvent>();

        #endregion

        #region Events

        /// <summary>
        /// Called when this component's transform has finished jumping to something.
        /// The destination object is null if the object jumped to a position in the world.
        /// </summary>
        /// <param name="destinationObject">The object this component's transform finished a jump to, if it exists. Null otherwise.</param>
        /// <param name="startPosition">The position this jump started at.</param>
        /// <param name="endPosition">The position this jump finished at.</param>
        void OnFinishedJump(GameObject destinationObject, Vector3 startPosition, Vector3 endPosition)
        {
            for (int i = 0; i < finishedJumpEventNodes.Count; i++)
            {
                finishedJumpEventNodes[i].Invoke(gameObject, destinationObject, startPosition, endPosition);
            }
        }

        #endregion

        #region Finding Listening Nodes

        /// <summary>
        /// Locates all ScriptEvent nodes on the Script side that this component should invoke when events assigned to ScriptEvent nodes happen.
        /// </summary>
        /// <returns>If any event receivers were set to search.</returns>
        bool LocateNodes()
        {
            // Clear any existing cache
            finishedJumpEventNodes.Clear();

            // If no event receivers are set, nothing can be found.
            if (eventReceivers == null || eventReceivers.Count <= 0)
            {
                return false;
            }

            for (int i = 0; i < eventReceivers.Count; i++)
            {
                // When null or no script exists.
                if (eventReceivers[i] == null || eventReceivers[i].Script == null || eventReceivers[i].Script.CurrentStage == null)
                {
                    continue;
                }

                // Get the node.
                var node = eventReceivers[i].Script.CurrentStage.FindNodeOfType<FinishedJumpScriptEvent>();

                if (node != null)
                {
                    finishedJumpEventNodes.Add(node);
                }
            }

            return true;
        }

        #endregion

        #region Event Management

        /// <summary>
        /// Subscribes to the finished jump events of the jump components on this game object.
        /// </summary>
        void SubscribeToEvents()
        {
            // Get the jump components to listen to
            jumpComponents = gameObject.GetComponents<InteractiveObjectJumper>();

            for (int i = 0; i < jumpComponents.Length; i++)
            {
                jumpComponents[i].OnFinishedInteractiveJump += OnFinishedJump;
            }
        }

        /// <summary>
        /// Unsubscribes from the finished jump events of the jump components.
        /// </summary>
        void UnsubscribeFromEvents()
        {
            if (jumpComponents != null)
            {
                for (int i = 0; i < jumpComponents.Length; i++)
                {
                    jumpComponents[i].OnFinishedInteractiveJump -= OnFinishedJump;
                }
            }
        }

        #endregion

        #region Unity Methods

        /// <summary>
        /// Called on initialization.
        /// </summary>
        void Start()
        {
            // Try to ensure nodes are cached
            LocateNodes();

            // Subscribe to relevant events
            SubscribeToEvents();
        }

        /// <summary>
        /// Called when this component gets destroyed.
        /// </summary>
        void OnDestroy()
        {
            UnsubscribeFromEvents();
        }

        #endregion
    }
} 
