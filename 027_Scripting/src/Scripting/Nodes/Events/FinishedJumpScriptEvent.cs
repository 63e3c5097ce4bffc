using UnityEngine;

using CalmScript;

namespace InputModule.Movement.ScriptingNodes.Events
{
    /// <summary>
    /// Event node invoked when an object has finished jumping.
    /// </summary>
    [ScriptNode("Events/Input/Finished Jump Event", "An event that occurs when an object has finished jumping.", Flags = ScriptNode.NodeFlags.RequiredEvent)]
    internal sealed class FinishedJumpScriptEvent : ScriptEvent
    {
        /// <summary>
        /// Internal invoke method for component to call.
        /// </summary>
        /// <param name="jumpingObject">The object that jumped.</param>
        /// <param name="destinationObject">The object the jumping object jumped to, if any. Null otherwise.</param>
        /// <param name="startPosition">The position the jump started at.</param>
        /// <param name="endPosition">The position the jump finished at.</param>
        internal void Invoke(GameObject jumpingObject, GameObject destinationObject, Vector3 startPosition, Vector3 endPosition)
        {
            // Set ports output value and invoke.
            this.jumpingObject.Value = jumpingObject;
            this.destinationObject.Value = destinationObject;
            this.startPosition.Value = startPosition;
            this.endPosition.Value = endPosition;
            OnEventOccured();
        }

        /// <summary>
        /// The object that jumped.
        /// </summary>
        [ScriptPort("jumpingObject", "The object that jumped.")]
        OutputPort<GameObject> jumpingObject = new OutputPort<GameObject>();
        /// <summary>
        /// The object the jumping object jumped to, if any. Null otherwise.
        /// </summary>
        [ScriptPort("destinationObject", "The object the jumping object jumped to, if any. Null otherwise.")]
        OutputPort<GameObject> destinationObject = new OutputPort<GameObject>();

        /// <summary>
        /// The position the jump started at.
        /// </summary>
        [ScriptPort("startPosition", "The position the jump started at.")]
        OutputPort<Vector3> startPosition = new OutputPort<Vector3>();
        /// <summary>
        /// The position the jump finished at.
        /// </summary>
        [ScriptPort("endPosition", "The position the jump finished at.")]
        OutputPort<Vector3> endPosition = new OutputPort<Vector3>();
    }
}
