/*
 * Script event node raised by ResourceEventTrigger when all resources have loaded. A call that
 * arrives while the node is busy is dropped, not queued.
 */
using CalmScript;


namespace ResourceManager.ScriptingNodes
{
    [ScriptNode("Events/ResourceManager/On All Resources Loaded",
            "An event for when all resources have finished loading.")]
    sealed class OnAllResourcesLoadedScriptEvent : ScriptEvent
    {
        internal void Invoke()
        {
            if (this.IsBusy == true)
            {
                return;
            }

            this.OnEventOccured();
        }
    }
}
