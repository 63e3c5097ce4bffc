/*
 * Script action that asks a Course for its icon asset through GetIconFile and passes the returned
 * AssetFile on. When the course input is null, it logs an error and writes null.
 */
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Returns the icon asset file for this course.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/Course/Course Get Icon File", "Returns the icon asset file for this course.")]
    internal sealed class CourseCallGetIconFile : ScriptAction
    {
        [ScriptPort("course", "The Course.")]
        private InputPort<Course> course = new InputPort<Course>();

        [ScriptPort("result", "The icon asset file, if any.")]
        private OutputPort<AssetFile> result = new OutputPort<AssetFile>();

        protected override void OnExecuted()
        {
            Course course = this.course.GetValue();

            if (course != null)
            {
                // Whatever GetIconFile returns, including null, is forwarded unchanged. A null
                // output can therefore come from either branch, and only the logged error marks a
                // missing course.
                AssetFile iconFile = course.GetIconFile();

                this.result.Value = iconFile;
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
