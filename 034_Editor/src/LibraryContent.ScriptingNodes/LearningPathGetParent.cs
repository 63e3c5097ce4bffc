/*
 * Script action that steps up from a LearningPath to the Course it reports as Parent and outputs
 * that Course. When the path is missing, it logs an error and outputs null.
 */
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the parent from a Learning Path.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/LearningPath/Get/Get LearningPath Parent", "Gets the parent from a Learning Path.")]
    internal sealed class LearningPathGetParent : ScriptAction
    {
        [ScriptPort("learningPath", "The Learning Path.")]
        private InputPort<LibraryContent.Database.LearningPath> learningPath = new InputPort<LibraryContent.Database.LearningPath>();

        [ScriptPort("parent", "The resulting parent from the Learning Path.")]
        private OutputPort<Course> result = new OutputPort<Course>();

        protected override void OnExecuted()
        {
            LibraryContent.Database.LearningPath learningPath = this.learningPath.GetValue();
            if (learningPath != null)
            {
                // Together with the Course parent action, this lets a graph climb from path to
                // Course to Subject. A null Parent on a present path passes through with no error
                // logged.
                this.result.Value = learningPath.Parent;
            }
            else
            {
                LogError("Instance 'learningPath' is null!");
                this.result.Value = null;
            }
            SetAsDone();
        }
    }
}
