/*
 * Script action that outputs the int NodeCount of a LearningPath. With a null path it logs an
 * error and outputs 0.
 */
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the node count from a Learning Path.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/LearningPath/Get/Get LearningPath NodeCount", "Gets the node count from a Learning Path.")]
    internal sealed class LearningPathGetNodeCount : ScriptAction
    {
        [ScriptPort("learningPath", "The Learning Path.")]
        private InputPort<LibraryContent.Database.LearningPath> learningPath = new InputPort<LibraryContent.Database.LearningPath>();

        [ScriptPort("nodeCount", "The resulting node count from the Learning Path.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            LibraryContent.Database.LearningPath learningPath = this.learningPath.GetValue();
            if (learningPath != null)
            {
                // NodeCount is a different member from the ContentCount read by the content-count
                // node, so the two outputs need not agree for the same path.
                this.result.Value = learningPath.NodeCount;
            }
            else
            {
                LogError("Instance 'learningPath' is null!");
                // The int port cannot carry null, so 0 doubles as the missing-path marker. Only
                // the log separates it from a real count of 0.
                this.result.Value = 0; 
            }
            SetAsDone();
        }
    }
}
