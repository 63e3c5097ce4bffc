/*
 * Receives a resource load failure, puts the resource and its intended parent on output ports, and
 * raises the event. The node cannot be created by users. Calls made while it is busy are ignored
 * and leave the outputs unchanged.
 */
using CalmScript;
using UnityEngine;


namespace ResourceManager.ScriptingNodes
{
    [ScriptNode("Events/ResourceManager/On Resource Failed To Load",
                "An event for when a resource has failed to load.",
                Flags = ScriptNode.NodeFlags.DisallowUserCreation)]
    sealed class OnResourceFailedToLoadScriptEvent : ScriptEvent
    {
        /// <summary>
        /// The resource may be null, so graphs that read this port have to handle an empty value.
        /// </summary>
        [ScriptPort("resource", "The resource that failed to load. This can be null.")]
        OutputPort<Resource> resource = new OutputPort<Resource>();

        [ScriptPort("parent", "The transform parent that would have been assigned the resource.")]
        OutputPort<Transform> parent = new OutputPort<Transform>();

        internal void Invoke(Resource resource, Transform parent)
        {
            if (this.IsBusy == true)
            {
                return;
            }

            // Outputs are written only after the busy check, so a rejected call leaves the values
            // of the current execution in place.
            this.resource.Value = resource;
            this.parent.Value = parent;

            this.OnEventOccured();
        }
    }
}
