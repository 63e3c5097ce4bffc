/*
 * Script action that asks a Content for its asset files and writes the returned array to the
 * result port. A null content is logged and leaves null on result, the same value a null return
 * from GetAssetFiles would give. SetAsDone runs either way.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Content/Content Get Asset Files", "Returns an array of the asset files used for playing this content.")]
    sealed class ContentCallGetAssetFiles : ScriptAction
    {
        [ScriptPort("content", "The Content.")]
        private InputPort<Content> content = new InputPort<Content>();
        [ScriptPort("result", "An array of asset files.")]
        private OutputPort<AssetFile[]> result = new OutputPort<AssetFile[]>();

        protected override void OnExecuted()
        {
            Content content = this.content.GetValue();

            if (content != null)
            {
                AssetFile[] result = content.GetAssetFiles();

                this.result.Value = result;
            }
            else
            {
                LogError("Instance 'content' is null!");
                // Here result is the output field, because the local of that name exists only
                // inside the if block.
                result.Value = null;
            }

            SetAsDone();
        }
    }
}
