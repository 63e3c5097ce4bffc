/*
 * Branching script action that calls ExecuteOnTrue when the asset file on its input is platform
 * specific and ExecuteOnFalse otherwise.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Database/AssetFile/Get/Get AssetFile IsPlatformSpecific", "Gets the is platform specific from an Asset File.")]
    internal sealed class AssetFileGetIsPlatformSpecific : BranchScriptAction
    {
        [ScriptPort("assetFile", "The Asset File.")]
        private InputPort<AssetFile> assetFile = new InputPort<AssetFile>();

        protected override void OnExecuted()
        {
            var assetFile = this.assetFile.GetValue();
            // A null asset file logs an error and takes the false path, so the false branch covers
            // both files that are not platform specific and a missing input.
            if (assetFile != null)
            {
                if (assetFile.IsPlatformSpecific)
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                LogError("Instance 'assetFile' is null!");
                ExecuteOnFalse();
            }
        }
    }
}
