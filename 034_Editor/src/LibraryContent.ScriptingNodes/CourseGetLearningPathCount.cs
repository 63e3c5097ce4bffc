/*
 * Script action that outputs the LearningPathCount of a Course as an int. A null course input logs
 * an error and yields 0.
 */
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the learning path count from a Course.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/Course/Get/Get Course LearningPathCount", "Gets the learning path count from a Course.")]
    internal sealed class CourseGetLearningPathCount : ScriptAction
    {
        [ScriptPort("course", "The Course.")]
        private InputPort<Course> course = new InputPort<Course>();

        [ScriptPort("learningPathCount", "The resulting learning path count from the Course.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            Course course = this.course.GetValue();
            if (course != null)
            {
                this.result.Value = course.LearningPathCount;
            }
            else
            {
                LogError("Instance 'course' is null!");
                // With 0 as the fallback, a 0-based loop bounded by this count runs no iterations
                // for a missing course. The logged error still records that the course was absent.
                this.result.Value = 0; 
            }
            SetAsDone();
        }
    }
}
