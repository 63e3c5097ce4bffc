/*
 * Script action that outputs the int ParentSubjectID of a Course. When the course input is null,
 * it logs an error and outputs 0.
 */
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the parent subject id from a Course.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/Course/Get/Get Course ParentSubjectID", "Gets the parent subject id from a Course.")]
    internal sealed class CourseGetParentSubjectID : ScriptAction
    {
        [ScriptPort("course", "The Course.")]
        private InputPort<Course> course = new InputPort<Course>();

        [ScriptPort("parentSubjectID", "The resulting parent subject id from the Course.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            Course course = this.course.GetValue();
            if (course != null)
            {
                this.result.Value = course.ParentSubjectID;
            }
            else
            {
                LogError("Instance 'course' is null!");
                // The int port has no null, so 0 stands for a missing course. Without the log,
                // that 0 cannot be told apart from a stored ID of 0.
                this.result.Value = 0; 
            }
            SetAsDone();
        }
    }
}
