/*
 * Branching script action that calls ExecuteOnTrue while the content database downloader is
 * updating the database and ExecuteOnFalse otherwise.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ContentDatabaseDownloader/Get/Get ContentDatabaseDownloader IsUpdatingDatabase", "Gets the is updating database from the Content Database Downloader.")]
    internal sealed class ContentDatabaseDownloaderGetIsUpdatingDatabase : BranchScriptAction
    {
        protected override void OnExecuted()
        {
            // A single read at execution time; the check-for-updates node is the one that waits
            // until updating stops.
            if (ContentDatabaseDownloader.IsUpdatingDatabase)
                ExecuteOnTrue();
            else
                ExecuteOnFalse();
        }
    }
}
