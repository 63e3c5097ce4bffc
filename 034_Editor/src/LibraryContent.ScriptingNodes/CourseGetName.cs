/*
 * Script action that outputs the Name string of a Course. For a null course it logs an error and
 * outputs null.
 */
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the name from a Course.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/Course/Get/Get Course Name", "Gets the name from a Course.")]
    internal sealed class CourseGetName : ScriptAction
    {
        [ScriptPort("course", "The Course.")]
        private InputPort<Course> course = new InputPort<Course>();

        [ScriptPort("name", "The resulting name from the Course.")]
        private OutputPort<string> result = new OutputPort<string>();

        protected override void OnExecuted()
        {
            Course course = this.course.GetValue();
            if (course != null)
            {
                this.result.Value = course.Name;
            }
            else
            {
                LogError("Instance 'course' is null!");
                this.result.Value = null;
            }
            // Called on both branches, only after the output is assigned, so the value is in place
            // before completion is signalled.
            SetAsDone();
        }
    }
}
