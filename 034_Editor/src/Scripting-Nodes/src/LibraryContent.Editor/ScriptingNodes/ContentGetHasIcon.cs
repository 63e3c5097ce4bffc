/*
 * Branch action that takes the true branch when a Content's HasIcon is set and the false branch
 * otherwise. A null content is logged and routed to false, the same branch as a content without an
 * icon.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Content/Get/Get Content HasIcon", "Gets the has icon from a Content.")]
    sealed class ContentGetHasIcon : BranchScriptAction
    {
        [ScriptPort("content", "The Content.")]
        private InputPort<Content> content = new InputPort<Content>();

        protected override void OnExecuted()
        {
            Content content = this.content.GetValue();

            if (content != null)
            {
                if (content.HasIcon)
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                LogError("Instance 'content' is null!");
                ExecuteOnFalse();
            }
        }
    }
}
