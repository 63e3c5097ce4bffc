/*
 * Script action that outputs the int ParentCourseID of a LearningPath. A null path logs an error
 * and yields 0.
 */
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the parent course id from a Learning Path.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/LearningPath/Get/Get LearningPath ParentCourseID", "Gets the parent course id from a Learning Path.")]
    internal sealed class LearningPathGetParentCourseID : ScriptAction
    {
        [ScriptPort("learningPath", "The Learning Path.")]
        private InputPort<LibraryContent.Database.LearningPath> learningPath = new InputPort<LibraryContent.Database.LearningPath>();

        [ScriptPort("parentCourseID", "The resulting parent course id from the Learning Path.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            LibraryContent.Database.LearningPath learningPath = this.learningPath.GetValue();
            if (learningPath != null)
            {
                // This reads ParentCourseID, a member separate from the Parent read by the Parent
                // node, so the output is a number and not a Course object.
                this.result.Value = learningPath.ParentCourseID;
            }
            else
            {
                LogError("Instance 'learningPath' is null!");
                // 0 is the fallback because the port is an int. It cannot be told apart from a
                // stored ID of 0 except through the log.
                this.result.Value = 0; 
            }
            SetAsDone();
        }
    }
}
