/*
 * Script action that copies a Content's Name string to its output port. A null content is logged
 * and outputs null, so in that case downstream string nodes see null rather than an empty string.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Content/Get/Get Content Name", "Gets the name from a Content.")]
    sealed class ContentGetName : ScriptAction
    {
        [ScriptPort("content", "The Content.")]
        private InputPort<Content> content = new InputPort<Content>();
        [ScriptPort("name", "The resulting name from the Content.")]
        private OutputPort<string> result = new OutputPort<string>();

        protected override void OnExecuted()
        {
            Content content = this.content.GetValue();

            if (content != null)
            {
                // The name is passed on exactly as the property returns it, with no trimming or
                // null replacement.
                string result = content.Name;

                this.result.Value = result;
            }
            else
            {
                LogError("Instance 'content' is null!");
                result.Value = null;
            }

            SetAsDone();
        }
    }
}
