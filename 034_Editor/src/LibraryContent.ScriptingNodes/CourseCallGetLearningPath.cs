/*
 * Script action that takes a Course and an integer index and calls the course's GetLearningPath
 * with that index. It outputs the LearningPath that call returns. A missing course gives a null
 * output and a logged error.
 */
using System;
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Returns the learning path at a specific index for this course.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/Course/Course Get Learning Path", "Returns the learning path at a specific index for this course.")]
    internal sealed class CourseCallGetLearningPath : ScriptAction
    {
        [ScriptPort("course", "The Course.")]
        private InputPort<Course> course = new InputPort<Course>();

        [ScriptPort("index", "The learning path index.")]
        private InputPort<int> index = new InputPort<int>();

        [ScriptPort("result", "The learning path, if any.")]
        private OutputPort<LibraryContent.Database.LearningPath> result = new OutputPort<LibraryContent.Database.LearningPath>();

        protected override void OnExecuted()
        {
            Course course = this.course.GetValue();
            // The index is read before the null check, so it is fetched even when the course is
            // missing. It is passed on as given, with no range check in this node, so what an
            // index of -1 or one past the last path produces is decided by Course.GetLearningPath.
            Int32 value = this.index.GetValue();

            if (course != null)
            {
                LibraryContent.Database.LearningPath learningPath = course.GetLearningPath(value);

                this.result.Value = learningPath;
            }
            else
            {
                LogError("Instance 'course' is null!");
                this.result.Value = null;
            }

            // Reached on both branches once the output is set.
            SetAsDone();
        }   
    }
}
