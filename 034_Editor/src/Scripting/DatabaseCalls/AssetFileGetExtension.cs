/*
 * Script action that outputs the extension of an asset file read from its input port.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Database/AssetFile/Get/Get AssetFile Extension", "Gets the extension from an Asset File.")]
    internal sealed class AssetFileGetExtension : ScriptAction
    {
        [ScriptPort("assetFile", "The Asset File.")]
        private InputPort<AssetFile> assetFile = new InputPort<AssetFile>();

        [ScriptPort("extension", "The resulting extension from the Asset File.")]
        private OutputPort<string> result = new OutputPort<string>();

        protected override void OnExecuted()
        {
            var assetFile = this.assetFile.GetValue();
            // A null asset file logs an error and outputs null rather than an empty string, so
            // string consumers downstream must handle null. The node finishes either way.
            if (assetFile != null)
                result.Value = assetFile.Extension;
            else
            {
                LogError("Instance 'assetFile' is null!");
                result.Value = default(string);
            }
            SetAsDone();
        }
    }
}
