/*
 * Publishes a combined loading progress value on its output and raises the event. Updates that
 * arrive while the node is busy are dropped, so a quick run of progress calls can skip
 * intermediate values.
 */
using CalmScript;


namespace ResourceManager.ScriptingNodes
{
    [ScriptNode("Events/ResourceManager/On Resources Loading Progress",
                "An event for updated combined progress for loading all resources in the scene.")]
    sealed class OnResourcesLoadingProgressScriptEvent : ScriptEvent
    {
        /// <summary>
        /// The value is stored exactly as the caller supplied it. This node does not clamp it.
        /// </summary>
        [ScriptPort("progress", "The loading progress between 0 and 1.")]
        OutputPort<float> progress = new OutputPort<float>();

        internal void Invoke(float progress)
        {
            if (this.IsBusy == true)
            {
                return;
            }

            this.progress.Value = progress;

            this.OnEventOccured();
        }
    }
}
