/*
 * Script action that resolves an integer content ID to a Content through
 * ContentDatabase.GetContentByID and exposes it on result. If the database input is null, it logs
 * and writes null, then finishes through SetAsDone just as the success path does.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ContentDatabase/ContentDatabase Get Content By ID", "Attempts to find a content instance by its ID.")]
    sealed class ContentDatabaseCallGetContentByID : ScriptAction
    {
        [ScriptPort("contentDatabase", "The Content Database.")]
        private InputPort<ContentDatabase> contentDatabase = new InputPort<ContentDatabase>();
        [ScriptPort("contentID", "The content ID.")]
        private InputPort<int> contentID = new InputPort<int>();
        [ScriptPort("result", "The found content, if any.")]
        private OutputPort<Content> result = new OutputPort<Content>();

        protected override void OnExecuted()
        {
            ContentDatabase contentDatabase = this.contentDatabase.GetValue();
            int contentID = this.contentID.GetValue();

            if (contentDatabase != null)
            {
                // The Content found here can feed the content input of the Content nodes in this
                // folder, each of which checks it for null again.
                Content result = contentDatabase.GetContentByID(contentID);

                this.result.Value = result;
            }
            else
            {
                LogError("Instance 'contentDatabase' is null!");
                result.Value = null;
            }

            SetAsDone();
        }
    }
}
