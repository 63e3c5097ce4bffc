/*
 * Script action that outputs the name of an asset file read from its input port.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Database/AssetFile/Get/Get AssetFile Name", "Gets the name from an Asset File.")]
    internal sealed class AssetFileGetName : ScriptAction
    {
        [ScriptPort("assetFile", "The Asset File.")]
        private InputPort<AssetFile> assetFile = new InputPort<AssetFile>();

        [ScriptPort("name", "The resulting name from the Asset File.")]
        private OutputPort<string> result = new OutputPort<string>();

        protected override void OnExecuted()
        {
            var assetFile = this.assetFile.GetValue();
            // A null asset file is reported through LogError and the output becomes null, not an
            // empty string; the node then finishes as usual, so downstream nodes must handle a
            // null name.
            if (assetFile != null)
                result.Value = assetFile.Name;
            else
            {
                LogError("Instance 'assetFile' is null!");
                result.Value = default(string);
            }
            SetAsDone();
        }
    }
}
