/*
 * Script action that outputs a Course's SystemName string. When the course input is null, it logs
 * an error and outputs null.
 */
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the system name from a Course.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/Course/Get/Get Course SystemName", "Gets the system name from a Course.")]
    internal sealed class CourseGetSystemName : ScriptAction
    {
        [ScriptPort("course", "The Course.")]
        private InputPort<Course> course = new InputPort<Course>();

        [ScriptPort("systemName", "The resulting system name from the Course.")]
        private OutputPort<string> result = new OutputPort<string>();

        protected override void OnExecuted()
        {
            // The course is read from the port on each execution. Apart from its two ports, the
            // node holds no state between runs.
            Course course = this.course.GetValue();
            if (course != null)
            {
                this.result.Value = course.SystemName;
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
