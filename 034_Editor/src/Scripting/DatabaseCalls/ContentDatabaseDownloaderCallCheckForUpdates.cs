/*
 * Script action that starts a content database update check and stays running until the downloader
 * is neither checking nor updating.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ContentDatabaseDownloader/ContentDatabaseDownloader Check For Updates", "Checks if there are any updates to the content database.")]
    internal sealed class ContentDatabaseDownloaderCallCheckForUpdates : ScriptAction
    {
        protected override void OnExecuted()
        {
            ContentDatabaseDownloader.CheckForUpdates();
        }

        /// <summary>
        /// OnExecuted does not call SetAsDone, so the node completes only here, once both
        /// downloader flags read false.
        /// </summary>
        public override void Update(float dt)
        {
            base.Update(dt);

            // Wait until the content database downloader complete.
            if (!ContentDatabaseDownloader.IsCheckingForUpdates && !ContentDatabaseDownloader.IsUpdatingDatabase)
                SetAsDone();
        }
    }
}
