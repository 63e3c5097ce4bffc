/*
 * Reads the FileID of a resource asset from the input port into an int output port, then calls
 * SetAsDone. A null asset logs an error and outputs 0.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ResourceAsset/Get/Get ResourceAsset FileID", "Gets the file id from a Resource Asset.")]
    internal sealed class ResourceAssetGetFileID : ScriptAction
    {
        /// <summary>
        /// The Resource Asset.
        /// </summary>
        [ScriptPort("resourceAsset", "The Resource Asset.")]
        private InputPort<LibraryContent.Database.ResourceAsset> resourceAsset = new InputPort<LibraryContent.Database.ResourceAsset>();

        /// <summary>
        /// The resulting file id from the Resource Asset.
        /// </summary>
        [ScriptPort("fileID", "The resulting file id from the Resource Asset.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            LibraryContent.Database.ResourceAsset resourceAssetValue = resourceAsset.GetValue();
            
            if (resourceAssetValue != null)
            {
                result.Value = resourceAssetValue.FileID;
            }
            else
            {
                LogError("Instance 'resourceAsset' is null!");
                
                // An int port cannot hold null, so 0 is written for the missing asset. Downstream
                // nodes see the same 0 from an asset whose FileID is itself 0.
                result.Value = 0;
            }

            SetAsDone();
        }
    }
}
