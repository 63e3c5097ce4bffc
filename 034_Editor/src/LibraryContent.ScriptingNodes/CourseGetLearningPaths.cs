/*
 * Script action that exposes the LearningPaths array of a Course on its output port. When no
 * course is supplied, it logs an error and writes null.
 */
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the learning paths from a Course.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/Course/Get/Get Course LearningPaths", "Gets the learning paths from a Course.")]
    internal sealed class CourseGetLearningPaths : ScriptAction
    {
        [ScriptPort("course", "The Course.")]
        private InputPort<Course> course = new InputPort<Course>();

        [ScriptPort("learningPaths", "The resulting learning paths from the Course.")]
        private OutputPort<LibraryContent.Database.LearningPath[]> result = new OutputPort<LibraryContent.Database.LearningPath[]>();

        protected override void OnExecuted()
        {
            Course course = this.course.GetValue();
            if (course != null)
            {
                // The array reference from LearningPaths is assigned directly, and this node makes
                // no copy of it.
                this.result.Value = course.LearningPaths;
            }
            else
            {
                LogError("Instance 'course' is null!");
                // Null is written rather than an empty array, so consumers need a null check
                // before iterating. Null can also come from a present course whose LearningPaths
                // is null.
                this.result.Value = null;
            }
            SetAsDone();
        }
    }
}
