/*
 * Script action that writes a Content's Parent, typed as LibraryContent.Database.LearningPath, to
 * its output port. A null content is logged and outputs null. A content whose Parent is null gives
 * the same null.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Content/Get/Get Content Parent", "Gets the parent from a Content.")]
    sealed class ContentGetParent : ScriptAction
    {
        [ScriptPort("content", "The Content.")]
        private InputPort<Content> content = new InputPort<Content>();
        /// <summary>
        /// The port is typed with the full namespace, matching the LearningPath from
        /// LibraryContent.Database that the learning-path lookup node also outputs.
        /// </summary>
        [ScriptPort("parent", "The resulting parent from the Content.")]
        private OutputPort<LibraryContent.Database.LearningPath> result = new OutputPort<LibraryContent.Database.LearningPath>();

        protected override void OnExecuted()
        {
            Content content = this.content.GetValue();

            if (content != null)
            {
                LibraryContent.Database.LearningPath result = content.Parent;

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
