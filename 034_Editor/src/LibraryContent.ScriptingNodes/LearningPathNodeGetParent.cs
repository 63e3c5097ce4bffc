/*
 * Script action that outputs the LearningPath a LearningPathNode reports as its Parent, or null
 * with a logged error when the node is missing. With the other Parent actions, it forms the chain
 * from node to path to Course to Subject.
 */
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the parent from a Learning Path Node.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/LearningPathNode/Get/Get LearningPathNode Parent", "Gets the parent from a Learning Path Node.")]
    internal sealed class LearningPathNodeGetParent : ScriptAction
    {
        [ScriptPort("learningPathNode", "The Learning Path Node.")]
        private InputPort<LearningPathNode> learningPathNode = new InputPort<LearningPathNode>();

        [ScriptPort("parent", "The resulting parent from the Learning Path Node.")]
        private OutputPort<LibraryContent.Database.LearningPath> result = new OutputPort<LibraryContent.Database.LearningPath>();

        protected override void OnExecuted()
        {
            LearningPathNode learningPathNode = this.learningPathNode.GetValue();
            if (learningPathNode != null)
            {
                // If a present node has a null Parent, null passes through with no error logged,
                // since only the missing-node branch logs.
                this.result.Value = learningPathNode.Parent;
            }
            else
            {
                LogError("Instance 'learningPathNode' is null!");
                // Both branches assign the output before SetAsDone, so completion follows a
                // defined value either way.
                this.result.Value = null;
            }
            SetAsDone();
        }
    }
}
