/*
 * Script action that looks up a ResourceAsset by ID on a ContentDatabase. Unlike the content,
 * subject and by-ID course lookups, this ID is a string. The match goes to result, while a null
 * database is logged and outputs null before SetAsDone.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ContentDatabase/ContentDatabase Get Resource Asset By ID", "Attempts to find a resource asset by its ID.")]
    sealed class ContentDatabaseCallGetResourceAssetByID : ScriptAction
    {
        [ScriptPort("contentDatabase", "The Content Database.")]
        private InputPort<ContentDatabase> contentDatabase = new InputPort<ContentDatabase>();
        [ScriptPort("resourceAssetID", "The resource asset ID.")]
        private InputPort<string> resourceAssetID = new InputPort<string>();
        [ScriptPort("result", "The found resource asset, if any.")]
        private OutputPort<ResourceAsset> result = new OutputPort<ResourceAsset>();

        protected override void OnExecuted()
        {
            ContentDatabase contentDatabase = this.contentDatabase.GetValue();
            // There is no null or empty check on the ID; it is forwarded to GetResourceAssetByID
            // exactly as read.
            string resourceAssetID = this.resourceAssetID.GetValue();

            if (contentDatabase != null)
            {
                ResourceAsset result = contentDatabase.GetResourceAssetByID(resourceAssetID);

                this.result.Value = result;
            }
            else
            {
                LogError("Instance 'contentDatabase' is null!");
                // Writing null here means every execution sets result.
                result.Value = null;
            }

            SetAsDone();
        }
    }
}
