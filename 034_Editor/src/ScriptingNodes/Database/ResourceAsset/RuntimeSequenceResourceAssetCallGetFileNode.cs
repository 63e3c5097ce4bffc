/*
 * Calls GetFile on a resource asset and passes the returned asset file to the result port, then
 * calls SetAsDone. The asset comes from the input port. When it is null, the node logs an error,
 * skips the call and outputs null.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ResourceAsset/ResourceAsset Get File", "Returns the asset file for this resource asset.")]
    internal sealed class ResourceAssetCallGetFile : ScriptAction
    {
        /// <summary>
        /// The Resource Asset.
        /// </summary>
        [ScriptPort("resourceAsset", "The Resource Asset.")]
        private InputPort<LibraryContent.Database.ResourceAsset> resourceAsset = new InputPort<LibraryContent.Database.ResourceAsset>();

        /// <summary>
        /// The asset file, if any.
        /// </summary>
        [ScriptPort("result", "The asset file, if any.")]
        private OutputPort<LibraryContent.Database.AssetFile> result = new OutputPort<LibraryContent.Database.AssetFile>();

        protected override void OnExecuted()
        {
            LibraryContent.Database.ResourceAsset resourceAssetValue = resourceAsset.GetValue();
            
            if (resourceAssetValue != null)
            {
                // Whatever GetFile returns, null included, is forwarded unchanged.
                LibraryContent.Database.AssetFile assetFile = resourceAssetValue.GetFile();
                
                result.Value = assetFile;
            }
            else
            {
                LogError("Instance 'resourceAsset' is null!");
                
                result.Value = null;
            }
            
            // Shared by both branches, so the null case also reaches it.
            SetAsDone();
        }
    }
}
