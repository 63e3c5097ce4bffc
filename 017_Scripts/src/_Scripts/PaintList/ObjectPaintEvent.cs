/*
 * Exposes a script-graph event node that, when Invoke is called with a painted object and its
 * paint percentage, stores both in output ports and raises the event.
 */
using UnityEngine;
using CalmScript;

namespace Exercise.ScriptingNodes
{
    /// <summary>
    /// An event that occurs when an object gets painted.
    /// </summary>
    [ScriptNode("Events/Exercise/Object Paint Event", "An event that occurs when an object has been painted.",
        Flags = NodeFlags.InitialFlags)]
    internal sealed class ObjectPaintEvent : ScriptEvent
    {
        [ScriptPort("paintedObject", "The object that was painted on.")]
        private OutputPort<GameObject> paintedObject = new OutputPort<GameObject>();
        [ScriptPort("paintPercentageData", "The event percentage data of the painted areas event.")]
        private OutputPort<int> paintPercentageData = new OutputPort<int>();

        internal void Invoke(GameObject paintedObject, int paintPercentageData)
        {
            this.paintedObject.Value = paintedObject;
            this.paintPercentageData.Value = paintPercentageData;

            // Raised only after both ports hold the new values, so this occurrence carries them.
            OnEventOccured();
        }
    }
}
