/*
 * Script action that copies a Content's IndexInNode to its output port and then calls SetAsDone. A
 * null content logs an error and outputs 0, the same value a content at index 0 would give. An
 * output of 0 alone therefore does not prove a valid content.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Content/Get/Get Content IndexInNode", "Gets the index in node from a Content.")]
    sealed class ContentGetIndexInNode : ScriptAction
    {
        [ScriptPort("content", "The Content.")]
        private InputPort<Content> content = new InputPort<Content>();
        [ScriptPort("indexInNode", "The resulting index in node from the Content.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            Content content = this.content.GetValue();

            if (content != null)
            {
                int result = content.IndexInNode;

                this.result.Value = result;
            }
            else
            {
                LogError("Instance 'content' is null!");
                result.Value = 0;
            }

            SetAsDone();
        }
    }
}
