/*
 * Script action that puts a Content's AssetFileIDs array on its output port. A null content is
 * logged and outputs null, so a downstream node must handle null as well as the array.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Content/Get/Get Content AssetFileIDs", "Gets the asset file ids from a Content.")]
    sealed class ContentGetAssetFileIDs : ScriptAction
    {
        [ScriptPort("content", "The Content.")]
        private InputPort<Content> content = new InputPort<Content>();
        [ScriptPort("assetFileIDs", "The resulting asset file ids from the Content.")]
        private OutputPort<int[]> result = new OutputPort<int[]>();

        protected override void OnExecuted()
        {
            Content content = this.content.GetValue();

            if (content != null)
            {
                // The array from the property is passed on as it is; this node does not copy it.
                int[] result = content.AssetFileIDs;

                this.result.Value = result;
            }
            else
            {
                LogError("Instance 'content' is null!");
                result.Value = null;
            }

            SetAsDone();
        }
    }
}
