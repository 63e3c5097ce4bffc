/*
 * Script action that outputs the CRC-32 checksum read from an asset file, as an unsigned 32-bit
 * value.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Database/Database/AssetFile/Get/Get AssetFile CRC", "Gets the CRC-32 checksum of this asset file.")]
    internal sealed class AssetFileGetCRC : ScriptAction
    {
        [ScriptPort("assetFile", "The Asset File.")]
        private InputPort<AssetFile> assetFile = new InputPort<AssetFile>();

        [ScriptPort("cRC", "The CRC-32 checksum of this asset file.")]
        private OutputPort<uint> result = new OutputPort<uint>();

        protected override void OnExecuted()
        {
            var assetFile = this.assetFile.GetValue();
            // On a null asset file an error is logged and 0 is output, a value a real checksum can
            // also take, so the log is what tells the two cases apart.
            if (assetFile != null)
                result.Value = assetFile.CRC;
            else
            {
                LogError("Instance 'assetFile' is null!");
                result.Value = default(uint);
            }
            SetAsDone();
        }
    }
}
