/*
 * Script action that outputs the int Index of a LearningPathNode. When the node input is null, it
 * logs an error and outputs 0.
 */
using System;
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the index from a Learning Path Node.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/LearningPathNode/Get/Get LearningPathNode Index", "Gets the index from a Learning Path Node.")]
    internal sealed class LearningPathNodeGetIndex : ScriptAction
    {
        [ScriptPort("learningPathNode", "The Learning Path Node.")]
        private InputPort<LearningPathNode> learningPathNode = new InputPort<LearningPathNode>();

        [ScriptPort("index", "The resulting index from the Learning Path Node.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            LearningPathNode learningPathNode = this.learningPathNode.GetValue();
            if (learningPathNode != null)
            {
                // Only the node's own Index member is read. It is not computed from the node's
                // place in its parent's Nodes array.
                this.result.Value = learningPathNode.Index;
            }
            else
            {
                LogError("Instance 'learningPathNode' is null!");
                // 0 may also be a stored Index, so a 0 output alone does not reveal a missing
                // node; the logged error does.
                this.result.Value = 0; 
            }
            SetAsDone();
        }
    }
}
