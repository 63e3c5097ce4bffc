/*
 * Script action that writes its string input to the static database index URL of
 * ContentDatabaseDownloader.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ContentDatabaseDownloader/Set/Set ContentDatabaseDownloader DatabaseIndexUrl", "Sets the database index URL on the Content Database Downloader.")]
    internal sealed class ContentDatabaseDownloaderSetDatabaseIndexUrl : ScriptAction
    {
        [ScriptPort("databaseIndexUrl", "The database index URL value to set for the Content Database Downloader.")]
        private InputPort<string> databaseIndexUrl = new InputPort<string>();

        protected override void OnExecuted()
        {
            // The input goes through unchecked, so a null or empty string is stored as is and is
            // what every later reader of the shared URL sees.
            ContentDatabaseDownloader.DatabaseIndexUrl = databaseIndexUrl.GetValue();
            SetAsDone();
        }
    }
}
