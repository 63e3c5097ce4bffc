/*
 * Script action that reads the Name of a LearningPath and writes it to its string output. A null
 * path is logged as an error and produces null.
 */
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the name from a Learning Path.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/LearningPath/Get/Get LearningPath Name", "Gets the name from a Learning Path.")]
    internal sealed class LearningPathGetName : ScriptAction
    {
        [ScriptPort("learningPath", "The Learning Path.")]
        private InputPort<LibraryContent.Database.LearningPath> learningPath = new InputPort<LibraryContent.Database.LearningPath>();

        [ScriptPort("name", "The resulting name from the Learning Path.")]
        private OutputPort<string> result = new OutputPort<string>();

        protected override void OnExecuted()
        {
            LibraryContent.Database.LearningPath learningPath = this.learningPath.GetValue();
            if (learningPath != null)
            {
                // The name is taken straight from the property with no trimming or fallback, so an
                // empty or null name passes through unchanged.
                this.result.Value = learningPath.Name;
            }
            else
            {
                LogError("Instance 'learningPath' is null!");
                this.result.Value = null;
            }
            // Called on both branches, after the output has been written.
            SetAsDone();
        }
    }
}
