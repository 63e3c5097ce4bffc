/*
 * Script action that outputs the int Number of a LearningPathNode. When the node input is null, it
 * logs an error and falls back to 0.
 */
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the number from a Learning Path Node.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/LearningPathNode/Get/Get LearningPathNode Number", "Gets the number from a Learning Path Node.")]
    internal sealed class LearningPathNodeGetNumber : ScriptAction
    {
        [ScriptPort("learningPathNode", "The Learning Path Node.")]
        private InputPort<LearningPathNode> learningPathNode = new InputPort<LearningPathNode>();

        [ScriptPort("number", "The resulting number from the Learning Path Node.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            LearningPathNode learningPathNode = this.learningPathNode.GetValue();
            if (learningPathNode != null)
            {
                // Number is read from its own member, apart from Index, and this action derives
                // neither from the other.
                this.result.Value = learningPathNode.Number;
            }
            else
            {
                LogError("Instance 'learningPathNode' is null!");
                // The int port cannot hold null, so 0 marks a missing node. Only the log
                // distinguishes it from a stored 0.
                this.result.Value = 0; 
            }
            SetAsDone();
        }
    }
}
