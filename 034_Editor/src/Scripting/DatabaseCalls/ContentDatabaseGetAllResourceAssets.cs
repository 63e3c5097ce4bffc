/*
 * Script action that retrieves all resource assets from a content database and outputs them as an
 * array.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ContentDatabase/ContentDatabase Get All Resource Assets", "Returns an array of all resource assets.")]
    internal sealed class ContentDatabaseCallGetAllResourceAssets : ScriptAction
    {
        [ScriptPort("contentDatabase", "The Content Database.")]
        private InputPort<ContentDatabase> contentDatabase = new InputPort<ContentDatabase>();

        [ScriptPort("result", "An array of resource assets.")]
        private OutputPort<ResourceAsset[]> result = new OutputPort<ResourceAsset[]>();

        protected override void OnExecuted()
        {
            var contentDatabase = this.contentDatabase.GetValue();
            // A null database is reported through LogError and the output becomes a null array, so
            // downstream nodes need a null check besides an empty-array check.
            if (contentDatabase != null)
            {
                var resourceAssets = contentDatabase.GetAllResourceAssets();
                // The array goes out exactly as GetAllResourceAssets returns it; nothing here
                // copies it.
                result.Value = resourceAssets;
            }
            else
            {
                LogError("Instance 'contentDatabase' is null!");
                result.Value = default(ResourceAsset[]);
            }
            SetAsDone();
        }
    }
}
