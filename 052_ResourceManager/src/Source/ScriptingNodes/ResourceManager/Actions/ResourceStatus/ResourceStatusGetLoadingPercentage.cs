/*
 * Copies ResourceStatus.LoadingProgress into its loadingProgress output each time it runs, then
 * marks itself done. It does not wait for loading to finish.
 */
using CalmScript;


namespace ResourceManager.ScriptingNodes
{
    [ScriptNode("Actions/ResourceManager/ResourceStatus/Get/Get ResourceStatus LoadingProgress",
                "Gets the current loading progress for all currently loading resources.")]
    sealed class ResourceStatusGetLoadingProgress : ScriptAction
    {
        [ScriptPort("loadingProgress", "The resulting loading progress from the Resource Status.")]
        OutputPort<float> result = new OutputPort<float>();

        protected override void OnExecuted()
        {
            this.result.Value = ResourceStatus.LoadingProgress;

            this.SetAsDone();
        }
    }
}
