/*
 * Script action that reads a Content from its input port and writes that Content's TypeName to its
 * string output. When no Content arrives, it logs an error and writes null.
 */
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the type name from a Content.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/Content/Get/Get Content TypeName", "Gets the type name from a Content.")]
    internal sealed class ContentGetTypeName : ScriptAction
    {
        [ScriptPort("content", "The Content.")]
        private InputPort<Content> content = new InputPort<Content>();

        [ScriptPort("typeName", "The resulting type name from the Content.")]
        private OutputPort<string> result = new OutputPort<string>();

        protected override void OnExecuted()
        {
            Content content = this.content.GetValue();
            // Both branches assign the output before SetAsDone. A null result can mean either a
            // missing Content or a Content whose TypeName is null, and only the log shows which.
            if (content != null)
            {
                this.result.Value = content.TypeName;
            }
            else
            {
                LogError("Instance 'content' is null!");
                this.result.Value = null;
            }
            // Called on both branches, after the output has been assigned.
            SetAsDone();
        }
    }
}
