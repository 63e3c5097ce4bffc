/*
 * Script action that copies a Content's NodeIndex to its output port and calls SetAsDone. A null
 * content is logged and outputs 0, the same value as a genuine NodeIndex of 0.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Content/Get/Get Content NodeIndex", "Gets the node index from a Content.")]
    sealed class ContentGetNodeIndex : ScriptAction
    {
        [ScriptPort("content", "The Content.")]
        private InputPort<Content> content = new InputPort<Content>();
        [ScriptPort("nodeIndex", "The resulting node index from the Content.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            Content content = this.content.GetValue();

            if (content != null)
            {
                // This is separate from IndexInNode, which ContentGetIndexInNode reads from the
                // same Content.
                int result = content.NodeIndex;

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
