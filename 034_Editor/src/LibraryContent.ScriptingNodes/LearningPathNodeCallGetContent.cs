/*
 * Script action that takes a LearningPathNode and an integer index and calls the node's GetContent
 * with that index. It outputs the returned Content. When the node input is null, it logs an error
 * and outputs null.
 */
using System;
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Returns the content at a specific index for this node.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/LearningPathNode/LearningPathNode Get Content", "Returns the content at a specific index for this node.")]
    internal sealed class LearningPathNodeCallGetContent : ScriptAction
    {
        [ScriptPort("learningPathNode", "The Learning Path Node.")]
        private InputPort<LearningPathNode> learningPathNode = new InputPort<LearningPathNode>();

        [ScriptPort("index", "The content index.")]
        private InputPort<int> index = new InputPort<int>();

        [ScriptPort("result", "The node, if any.")]
        private OutputPort<Content> result = new OutputPort<Content>();

        protected override void OnExecuted()
        {
            LearningPathNode learningPathNode = this.learningPathNode.GetValue();
            // The index is read before the null check and handed over unchecked. What an
            // out-of-range value such as -1 returns is left to LearningPathNode.GetContent.
            Int32 value = this.index.GetValue();

            if (learningPathNode != null)
            {
                Content content = learningPathNode.GetContent(value);

                this.result.Value = content;
            }
            else
            {
                LogError("Instance 'learningPathNode' is null!");
                this.result.Value = null;
            }

            // Reached on both branches once the output is set.
            SetAsDone();
        }   
    }
}
