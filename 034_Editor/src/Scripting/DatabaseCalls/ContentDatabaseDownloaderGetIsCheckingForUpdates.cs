/*
 * Branching script action that calls ExecuteOnTrue while the content database downloader is
 * checking for updates and ExecuteOnFalse otherwise.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ContentDatabaseDownloader/Get/Get ContentDatabaseDownloader IsCheckingForUpdates", "Gets the is checking for updates from the Content Database Downloader.")]
    internal sealed class ContentDatabaseDownloaderGetIsCheckingForUpdates : BranchScriptAction
    {
        protected override void OnExecuted()
        {
            // The flag is read once at execution; the node does not wait for the check to end.
            if (ContentDatabaseDownloader.IsCheckingForUpdates)
                ExecuteOnTrue();
            else
                ExecuteOnFalse();
        }
    }
}
