/*
 * Script action that outputs a Course's integer IconFileID. When the course input is null, it logs
 * an error and falls back to 0.
 */
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the icon file id from a Course.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/Course/Get/Get Course IconFileID", "Gets the icon file id from a Course.")]
    internal sealed class CourseGetIconFileID : ScriptAction
    {
        [ScriptPort("course", "The Course.")]
        private InputPort<Course> course = new InputPort<Course>();

        [ScriptPort("iconFileID", "The resulting icon file id from the Course.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            Course course = this.course.GetValue();
            if (course != null)
            {
                this.result.Value = course.IconFileID;
            }
            else
            {
                LogError("Instance 'course' is null!");
                // The int port cannot hold null, so 0 is the fallback. A 0 output may therefore be
                // either a stored ID of 0 or a missing course.
                this.result.Value = 0; 
            }
            SetAsDone();
        }
    }
}
