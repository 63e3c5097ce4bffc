/*
 * Script action that copies a Content's IconFileID to its output port. A null content is logged
 * and outputs 0. By value alone, that result cannot be told apart from a content whose IconFileID
 * is 0.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Content/Get/Get Content IconFileID", "Gets the icon file id from a Content.")]
    sealed class ContentGetIconFileID : ScriptAction
    {
        [ScriptPort("content", "The Content.")]
        private InputPort<Content> content = new InputPort<Content>();
        [ScriptPort("iconFileID", "The resulting icon file id from the Content.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            Content content = this.content.GetValue();

            if (content != null)
            {
                int result = content.IconFileID;

                this.result.Value = result;
            }
            else
            {
                LogError("Instance 'content' is null!");
                // Zero is the fallback for the int output, as in the other integer getters here.
                result.Value = 0;
            }

            SetAsDone();
        }
    }
}
