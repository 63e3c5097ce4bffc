/*
 * Script action that looks up an asset file by integer ID on a ContentDatabase and writes the
 * match to result. Both inputs are read up front. A null database is logged and yields null on
 * result, and SetAsDone follows either branch.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ContentDatabase/ContentDatabase Get Asset File By ID", "Attempts to find an asset file by its ID.")]
    sealed class ContentDatabaseCallGetAssetFileByID : ScriptAction
    {
        [ScriptPort("contentDatabase", "The Content Database.")]
        private InputPort<ContentDatabase> contentDatabase = new InputPort<ContentDatabase>();
        [ScriptPort("fileID", "The asset file ID.")]
        private InputPort<int> fileID = new InputPort<int>();
        [ScriptPort("result", "The found asset file, if any.")]
        private OutputPort<AssetFile> result = new OutputPort<AssetFile>();

        protected override void OnExecuted()
        {
            ContentDatabase contentDatabase = this.contentDatabase.GetValue();
            // The ID is not range-checked; zero or negative values go to GetAssetFileByID as they
            // are.
            int fileID = this.fileID.GetValue();

            if (contentDatabase != null)
            {
                AssetFile result = contentDatabase.GetAssetFileByID(fileID);

                this.result.Value = result;
            }
            else
            {
                LogError("Instance 'contentDatabase' is null!");
                // result here is the output field, because the local result is scoped to the if
                // block.
                result.Value = null;
            }

            SetAsDone();
        }
    }
}
