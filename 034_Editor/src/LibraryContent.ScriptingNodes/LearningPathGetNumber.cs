/*
 * Script action that outputs the int Number of a LearningPath. When the path is null, it logs an
 * error and falls back to 0.
 */
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the number from a Learning Path.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/LearningPath/Get/Get LearningPath Number", "Gets the number from a Learning Path.")]
    internal sealed class LearningPathGetNumber : ScriptAction
    {
        [ScriptPort("learningPath", "The Learning Path.")]
        private InputPort<LibraryContent.Database.LearningPath> learningPath = new InputPort<LibraryContent.Database.LearningPath>();

        [ScriptPort("number", "The resulting number from the Learning Path.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            LibraryContent.Database.LearningPath learningPath = this.learningPath.GetValue();
            if (learningPath != null)
            {
                // Number is read from its own member, separate from the Index read by the Index
                // node. This node does not derive one from the other.
                this.result.Value = learningPath.Number;
            }
            else
            {
                LogError("Instance 'learningPath' is null!");
                // With an int port, 0 is the only fallback available, so a 0 here is ambiguous
                // without the logged error.
                this.result.Value = 0; 
            }
            SetAsDone();
        }
    }
}
