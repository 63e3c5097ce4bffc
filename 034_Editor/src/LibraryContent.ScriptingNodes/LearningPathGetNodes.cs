/*
 * Script action that outputs the array of LearningPathNode objects held by a LearningPath. When
 * the path input is null, it writes null and logs an error.
 */
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the nodes from a Learning Path.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/LearningPath/Get/Get LearningPath Nodes", "Gets the nodes from a Learning Path.")]
    internal sealed class LearningPathGetNodes : ScriptAction
    {
        [ScriptPort("learningPath", "The Learning Path.")]
        private InputPort<LibraryContent.Database.LearningPath> learningPath = new InputPort<LibraryContent.Database.LearningPath>();

        [ScriptPort("nodes", "The resulting nodes from the Learning Path.")]
        private OutputPort<LearningPathNode[]> result = new OutputPort<LearningPathNode[]>();

        protected override void OnExecuted()
        {
            LibraryContent.Database.LearningPath learningPath = this.learningPath.GetValue();
            if (learningPath != null)
            {
                // The Nodes array is forwarded by reference without copying. Each element can then
                // feed the LearningPathNode actions, which read Contents, Index, Number, Parent or
                // content by index.
                this.result.Value = learningPath.Nodes;
            }
            else
            {
                LogError("Instance 'learningPath' is null!");
                // Null rather than an empty array, so consumers should check for it before
                // iterating.
                this.result.Value = null;
            }
            SetAsDone();
        }
    }
}
