/*
 * Script action that reads the asset type of an asset file from its input port and outputs it.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Database/AssetFile/Get/Get AssetFile AssetType", "Gets the type of this asset file.")]
    internal sealed class AssetFileGetAssetType : ScriptAction
    {
        [ScriptPort("assetFile", "The Asset File.")]
        private InputPort<AssetFile> assetFile = new InputPort<AssetFile>();

        [ScriptPort("assetType", "The type of this asset file.")]
        private OutputPort<AssetType> result = new OutputPort<AssetType>();

        protected override void OnExecuted()
        {
            var assetFile = this.assetFile.GetValue();
            // A null asset file is logged as an error and the output is set to default(AssetType),
            // so execution still completes instead of throwing on the property access.
            if (assetFile != null)
                result.Value = assetFile.AssetType;
            else
            {
                LogError("Instance 'assetFile' is null!");
                result.Value = default(AssetType);
            }
            SetAsDone();
        }
    }
}
