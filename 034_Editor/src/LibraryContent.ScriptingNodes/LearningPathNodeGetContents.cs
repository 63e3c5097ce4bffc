/*
 * Script action that outputs the Contents array of a LearningPathNode. When no node is supplied,
 * it logs an error and outputs null.
 */
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the contents from a Learning Path Node.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/LearningPathNode/Get/Get LearningPathNode Contents", "Gets the contents from a Learning Path Node.")]
    internal sealed class LearningPathNodeGetContents : ScriptAction
    {
        [ScriptPort("learningPathNode", "The Learning Path Node.")]
        private InputPort<LearningPathNode> learningPathNode = new InputPort<LearningPathNode>();

        [ScriptPort("contents", "The resulting contents from the Learning Path Node.")]
        private OutputPort<Content[]> result = new OutputPort<Content[]>();

        protected override void OnExecuted()
        {
            LearningPathNode learningPathNode = this.learningPathNode.GetValue();
            if (learningPathNode != null)
            {
                // This reads the node's own Contents member, not the Contents of its parent
                // LearningPath. The array reference is forwarded without copying.
                this.result.Value = learningPathNode.Contents;
            }
            else
            {
                LogError("Instance 'learningPathNode' is null!");
                // Null is written instead of an empty array, so consumers need a null check before
                // iterating.
                this.result.Value = null;
            }
            SetAsDone();
        }
    }
}
