/*
 * Script action that looks up an asset file by name on a ContentDatabase and writes the match to
 * result. A null database is logged and outputs null. The name, which may itself be null or empty,
 * is forwarded to GetAssetFileByName without any check. SetAsDone runs on both branches.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ContentDatabase/ContentDatabase Get Asset File By Name", "Attempts to find an asset file by its name.")]
    sealed class ContentDatabaseCallGetAssetFileByName : ScriptAction
    {
        [ScriptPort("contentDatabase", "The Content Database.")]
        private InputPort<ContentDatabase> contentDatabase = new InputPort<ContentDatabase>();
        [ScriptPort("fileName", "The asset file name.")]
        private InputPort<string> fileName = new InputPort<string>();
        [ScriptPort("result", "The found asset file, if any.")]
        private OutputPort<AssetFile> result = new OutputPort<AssetFile>();

        protected override void OnExecuted()
        {
            ContentDatabase contentDatabase = this.contentDatabase.GetValue();
            string fileName = this.fileName.GetValue();

            if (contentDatabase != null)
            {
                AssetFile result = contentDatabase.GetAssetFileByName(fileName);

                this.result.Value = result;
            }
            else
            {
                LogError("Instance 'contentDatabase' is null!");
                // Assigning null on the error path means every execution writes result.
                result.Value = null;
            }

            SetAsDone();
        }
    }
}
