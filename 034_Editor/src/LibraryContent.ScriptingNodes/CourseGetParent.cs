/*
 * Script action that steps one level up, outputting the Subject that a Course reports as its
 * Parent. A missing course gives null and a logged error.
 */
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the parent from a Course.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/Course/Get/Get Course Parent", "Gets the parent from a Course.")]
    internal sealed class CourseGetParent : ScriptAction
    {
        [ScriptPort("course", "The Course.")]
        private InputPort<Course> course = new InputPort<Course>();

        [ScriptPort("parent", "The resulting parent from the Course.")]
        private OutputPort<Subject> result = new OutputPort<Subject>();

        protected override void OnExecuted()
        {
            Course course = this.course.GetValue();
            if (course != null)
            {
                // If a present course has a null Parent, null passes through here with no error
                // logged. Only the other branch logs.
                this.result.Value = course.Parent;
            }
            else
            {
                LogError("Instance 'course' is null!");
                this.result.Value = null;
            }
            SetAsDone();
        }
    }
}
