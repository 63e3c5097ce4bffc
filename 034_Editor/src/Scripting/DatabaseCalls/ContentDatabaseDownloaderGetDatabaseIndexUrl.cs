/*
 * Script action that reads the database index URL from the static ContentDatabaseDownloader and
 * outputs it.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ContentDatabaseDownloader/Get/Get ContentDatabaseDownloader DatabaseIndexUrl", "Gets the database index URL from the Content Database Downloader.")]
    internal sealed class ContentDatabaseDownloaderGetDatabaseIndexUrl : ScriptAction
    {
        [ScriptPort("databaseIndexUrl", "The resulting database index URL from the Content Database Downloader.")]
        private OutputPort<string> result = new OutputPort<string>();

        protected override void OnExecuted()
        {
            // No input is needed since the value comes from shared downloader state, so every
            // instance outputs the same URL at a given moment.
            result.Value = ContentDatabaseDownloader.DatabaseIndexUrl;
            SetAsDone();
        }
    }
}
