/*
 * Script action that fetches every content entry from a content database and outputs them as an
 * array.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ContentDatabase/ContentDatabase Get All Contents", "Returns an array of all contents.")]
    internal sealed class ContentDatabaseCallGetAllContents : ScriptAction
    {
        [ScriptPort("contentDatabase", "The Content Database.")]
        private InputPort<ContentDatabase> contentDatabase = new InputPort<ContentDatabase>();

        [ScriptPort("result", "An array of contents.")]
        private OutputPort<Content[]> result = new OutputPort<Content[]>();

        protected override void OnExecuted()
        {
            var contentDatabase = this.contentDatabase.GetValue();
            // Without a database the node logs an error and outputs null rather than an empty
            // array; it finishes in both cases.
            if (contentDatabase != null)
            {
                var contents = contentDatabase.GetAllContents();
                // Passed through as returned by GetAllContents, without copying or filtering here.
                result.Value = contents;
            }
            else
            {
                LogError("Instance 'contentDatabase' is null!");
                result.Value = default(Content[]);
            }
            SetAsDone();
        }
    }
}
