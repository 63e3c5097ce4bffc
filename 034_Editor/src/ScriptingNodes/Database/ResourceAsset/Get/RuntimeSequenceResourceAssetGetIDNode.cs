/*
 * Outputs a resource asset's ID string through the iD port, then calls SetAsDone. Without an asset
 * it logs an error and outputs null.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ResourceAsset/Get/Get ResourceAsset ID", "Gets the id from a Resource Asset.")]
    internal sealed class ResourceAssetGetID : ScriptAction
    {
        /// <summary>
        /// The Resource Asset.
        /// </summary>
        [ScriptPort("resourceAsset", "The Resource Asset.")]
        private InputPort<LibraryContent.Database.ResourceAsset> resourceAsset = new InputPort<LibraryContent.Database.ResourceAsset>();

        /// <summary>
        /// The resulting id from the Resource Asset.
        /// </summary>
        [ScriptPort("iD", "The resulting id from the Resource Asset.")]
        private OutputPort<string> result = new OutputPort<string>();

        protected override void OnExecuted()
        {
            LibraryContent.Database.ResourceAsset resourceAssetValue = resourceAsset.GetValue();
            
            if (resourceAssetValue != null)
            {
                result.Value = resourceAssetValue.ID;
            }
            else
            {
                LogError("Instance 'resourceAsset' is null!");
                
                // Null covers the missing asset, but it matches what an asset with a null ID
                // produces, so only the logged error separates the two cases.
                result.Value = null;
            }

            // Reached from both branches.
            SetAsDone();
        }
    }
}
