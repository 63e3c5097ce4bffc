/*
 * Script action that puts a Content's Parameters array of ContentParameter on its output port. A
 * null content is logged and outputs null. The Content Apply Parameters node takes a Content too,
 * but calls ApplyParameters instead of reading this array.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Content/Get/Get Content Parameters", "Gets the parameters from a Content.")]
    sealed class ContentGetParameters : ScriptAction
    {
        [ScriptPort("content", "The Content.")]
        private InputPort<Content> content = new InputPort<Content>();
        [ScriptPort("parameters", "The resulting parameters from the Content.")]
        private OutputPort<ContentParameter[]> result = new OutputPort<ContentParameter[]>();

        protected override void OnExecuted()
        {
            Content content = this.content.GetValue();

            if (content != null)
            {
                // The port receives whatever array the property returns; this node does not copy
                // it.
                ContentParameter[] result = content.Parameters;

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
