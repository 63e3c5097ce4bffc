/*
 * Script action that reads the string LegacyID of a Course and writes it to its output. When the
 * course input is null, it logs an error and writes null.
 */
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the legacy id from a Course.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/Course/Get/Get Course LegacyID", "Gets the legacy id from a Course.")]
    internal sealed class CourseGetLegacyID : ScriptAction
    {
        [ScriptPort("course", "The Course.")]
        private InputPort<Course> course = new InputPort<Course>();

        [ScriptPort("legacyID", "The resulting legacy id from the Course.")]
        private OutputPort<string> result = new OutputPort<string>();

        protected override void OnExecuted()
        {
            Course course = this.course.GetValue();
            if (course != null)
            {
                // LegacyID is a string, so the fallback below is null rather than the 0 used by
                // the int-valued Course nodes.
                this.result.Value = course.LegacyID;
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
