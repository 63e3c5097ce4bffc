/*
 * Script action that fetches a Content's icon file through GetIconFile and puts it on the result
 * port. On a null content it logs an error and outputs null. Downstream nodes cannot tell that
 * case from a null GetIconFile return by the value alone.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Content/Content Get Icon File", "Returns the icon asset file for this content.")]
    sealed class ContentCallGetIconFile : ScriptAction
    {
        [ScriptPort("content", "The Content.")]
        private InputPort<Content> content = new InputPort<Content>();
        [ScriptPort("result", "The icon asset file, if any.")]
        private OutputPort<AssetFile> result = new OutputPort<AssetFile>();

        protected override void OnExecuted()
        {
            Content content = this.content.GetValue();

            if (content != null)
            {
                AssetFile result = content.GetIconFile();

                this.result.Value = result;
            }
            else
            {
                LogError("Instance 'content' is null!");
                result.Value = null;
            }

            // Reached on both branches, so the node completes even after the error.
            SetAsDone();
        }
    }
}
