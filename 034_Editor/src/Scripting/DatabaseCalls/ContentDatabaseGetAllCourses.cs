/*
 * Script action that retrieves all courses from a content database and outputs them as an array.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ContentDatabase/ContentDatabase Get All Courses", "Returns an array of all courses.")]
    internal sealed class ContentDatabaseCallGetAllCourses : ScriptAction
    {
        [ScriptPort("contentDatabase", "The Content Database.")]
        private InputPort<ContentDatabase> contentDatabase = new InputPort<ContentDatabase>();

        [ScriptPort("result", "An array of courses.")]
        private OutputPort<Course[]> result = new OutputPort<Course[]>();

        protected override void OnExecuted()
        {
            var contentDatabase = this.contentDatabase.GetValue();
            // A null database input is logged as an error and yields a null course array;
            // SetAsDone runs either way.
            if (contentDatabase != null)
            {
                var courses = contentDatabase.GetAllCourses();
                // Whatever GetAllCourses returns, including an empty array, goes to the output
                // unchanged.
                result.Value = courses;
            }
            else
            {
                LogError("Instance 'contentDatabase' is null!");
                result.Value = default(Course[]);
            }
            SetAsDone();
        }
    }
}
