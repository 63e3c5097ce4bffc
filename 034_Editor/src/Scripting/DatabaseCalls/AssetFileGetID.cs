/*
 * Script action that outputs the integer ID of an asset file read from its input port.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Database/AssetFile/Get/Get AssetFile ID", "Gets the id from an Asset File.")]
    internal sealed class AssetFileGetID : ScriptAction
    {
        [ScriptPort("assetFile", "The Asset File.")]
        private InputPort<AssetFile> assetFile = new InputPort<AssetFile>();

        [ScriptPort("iD", "The resulting id from the Asset File.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            var assetFile = this.assetFile.GetValue();
            // For a null asset file an error is logged and 0 is output; the node still reaches
            // SetAsDone with 0 in the ID output.
            if (assetFile != null)
                result.Value = assetFile.ID;
            else
            {
                LogError("Instance 'assetFile' is null!");
                result.Value = default(int);
            }
            SetAsDone();
        }
    }
}
