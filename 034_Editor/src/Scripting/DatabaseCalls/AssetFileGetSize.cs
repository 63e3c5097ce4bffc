/*
 * Script action that outputs the size of an asset file as a 64-bit integer.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Database/AssetFile/Get/Get AssetFile Size", "Gets the size of this asset file.")]
    internal sealed class AssetFileGetSize : ScriptAction
    {
        [ScriptPort("assetFile", "The Asset File.")]
        private InputPort<AssetFile> assetFile = new InputPort<AssetFile>();

        [ScriptPort("size", "The size of this asset file.")]
        private OutputPort<long> result = new OutputPort<long>();

        protected override void OnExecuted()
        {
            var assetFile = this.assetFile.GetValue();
            // On a null asset file an error is logged and 0 is output, which equals the result for
            // a file whose Size is 0, so a 0 size alone does not prove the input was set.
            if (assetFile != null)
                result.Value = assetFile.Size;
            else
            {
                LogError("Instance 'assetFile' is null!");
                result.Value = default(long);
            }
            SetAsDone();
        }
    }
}
