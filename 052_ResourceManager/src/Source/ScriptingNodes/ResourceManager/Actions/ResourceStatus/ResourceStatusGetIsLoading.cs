/*
 * Branch node that continues on its true path while ResourceStatus.IsLoading reports loading in
 * progress, and on its false path otherwise.
 */
using CalmScript;


namespace ResourceManager.ScriptingNodes
{
    [ScriptNode("Actions/ResourceManager/ResourceStatus/Get/Get ResourceStatus IsLoading",
            "Gets if any resources are currently being loaded.")]
    sealed class ResourceStatusGetIsLoading : BranchScriptAction
    {
        protected override void OnExecuted()
        {
            if (ResourceStatus.IsLoading == true)
            {
                this.ExecuteOnTrue();
            }
            else
            {
                this.ExecuteOnFalse();
            }
        }
    }
}
