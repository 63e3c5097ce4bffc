/*
 * Script action that pulls a Content and a clear flag from its input ports and hands the flag to
 * the content's ApplyParameters call. It has no output port. A null content is only logged, and
 * SetAsDone runs on both paths.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Content/Content Apply Parameters", "Applies the content parameters to the content startup parameters manager.")]
    sealed class ContentCallApplyParameters : ScriptAction
    {
        [ScriptPort("content", "The Content.")]
        private InputPort<Content> content = new InputPort<Content>();
        [ScriptPort("clearFirst", "If the existing content startup parameters should be cleared first.")]
        private InputPort<bool> clearFirst = new InputPort<bool>(true);

        protected override void OnExecuted()
        {
            Content content = this.content.GetValue();
            // Read before the null check, so the flag is fetched even when content is null.
            bool clearFirst = this.clearFirst.GetValue();

            if (content != null)
                content.ApplyParameters(clearFirst);
            else
                LogError("Instance 'content' is null!");

            SetAsDone();
        }
    }
}
