/*
 * Script action that asks a content database for all of its asset files and outputs the resulting
 * array.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ContentDatabase/ContentDatabase Get All Asset Files", "Returns an array of all asset files.")]
    internal sealed class ContentDatabaseCallGetAllAssetFiles : ScriptAction
    {
        [ScriptPort("contentDatabase", "The Content Database.")]
        private InputPort<ContentDatabase> contentDatabase = new InputPort<ContentDatabase>();

        [ScriptPort("result", "An array of asset files.")]
        private OutputPort<AssetFile[]> result = new OutputPort<AssetFile[]>();

        protected override void OnExecuted()
        {
            var contentDatabase = this.contentDatabase.GetValue();
            // A null database logs an error and outputs a null array, so consumers must handle
            // null as well as an empty result.
            if (contentDatabase != null)
            {
                var assetFiles = contentDatabase.GetAllAssetFiles();
                // The array is handed to the output as returned, with no copy or filtering made
                // here.
                result.Value = assetFiles;
            }
            else
            {
                LogError("Instance 'contentDatabase' is null!");
                result.Value = default(AssetFile[]);
            }
            SetAsDone();
        }
    }
}
