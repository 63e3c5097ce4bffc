/*
 * Script action that publishes the Contents array of a LearningPath on its output. When the input
 * holds no learning path, it logs an error and sets null.
 */
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the contents from a Learning Path.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/LearningPath/Get/Get LearningPath Contents", "Gets the contents from a Learning Path.")]
    internal sealed class LearningPathGetContents : ScriptAction
    {
        [ScriptPort("learningPath", "The Learning Path.")]
        private InputPort<LibraryContent.Database.LearningPath> learningPath = new InputPort<LibraryContent.Database.LearningPath>();

        [ScriptPort("contents", "The resulting contents from the Learning Path.")]
        private OutputPort<Content[]> result = new OutputPort<Content[]>();

        protected override void OnExecuted()
        {
            LibraryContent.Database.LearningPath learningPath = this.learningPath.GetValue();
            if (learningPath != null)
            {
                // The array reference from Contents is passed on as is, with no copying or
                // filtering in this node.
                this.result.Value = learningPath.Contents;
            }
            else
            {
                LogError("Instance 'learningPath' is null!");
                // Null marks the missing-path case instead of an empty array, so consumers need a
                // null check before iterating.
                this.result.Value = null;
            }
            SetAsDone();
        }
    }
}
