/*
 * Looks up one node of a learning path by index for a script graph. The path and index come from
 * input ports, GetNode does the lookup, and the node is written to the result port before
 * SetAsDone. A null path logs an error and outputs null.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/LearningPath/LearningPath Get Node", "Returns the node at a specific index for this learning path.")]
    internal sealed class LearningPathCallGetNode : ScriptAction
    {
        /// <summary>
        /// The Learning Path.
        /// </summary>
        [ScriptPort("learningPath", "The Learning Path.")]
        private InputPort<LibraryContent.Database.LearningPath> learningPath = new InputPort<LibraryContent.Database.LearningPath>();

        /// <summary>
        /// The node index.
        /// </summary>
        [ScriptPort("index", "The node index.")]
        private InputPort<int> index = new InputPort<int>();

        /// <summary>
        /// The node, if any.
        /// </summary>
        [ScriptPort("result", "The node, if any.")]
        private OutputPort<LibraryContent.Database.LearningPathNode> result = new OutputPort<LibraryContent.Database.LearningPathNode>();

        protected override void OnExecuted()
        {
            LibraryContent.Database.LearningPath learningPathValue = learningPath.GetValue();
            // The index is read and passed on unchecked, so how a negative or too-large index is
            // handled rests with GetNode.
            int indexValue = index.GetValue();
            
            if (learningPathValue != null)
            {
                LibraryContent.Database.LearningPathNode node = learningPathValue.GetNode(indexValue);
                
                result.Value = node;
            }
            else
            {
                LogError("Instance 'learningPath' is null!");
                
                result.Value = null;
            }
            
            // Both branches reach this call, so a null path still gets to SetAsDone.
            SetAsDone();
        }
    }
}
