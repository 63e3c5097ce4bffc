/*
 * Script action that resolves an integer course ID to a Course through GetCourseByID and places it
 * on result. A null database produces a logged error and a null result. No other input is
 * validated, so any int, including 0, is passed to the lookup.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ContentDatabase/ContentDatabase Get Course By ID", "Attempts to find a course by its ID.")]
    sealed class ContentDatabaseCallGetCourseByID : ScriptAction
    {
        [ScriptPort("contentDatabase", "The Content Database.")]
        private InputPort<ContentDatabase> contentDatabase = new InputPort<ContentDatabase>();
        [ScriptPort("courseID", "The course ID.")]
        private InputPort<int> courseID = new InputPort<int>();
        [ScriptPort("result", "The found course, if any.")]
        private OutputPort<Course> result = new OutputPort<Course>();

        protected override void OnExecuted()
        {
            ContentDatabase contentDatabase = this.contentDatabase.GetValue();
            int courseID = this.courseID.GetValue();

            if (contentDatabase != null)
            {
                Course result = contentDatabase.GetCourseByID(courseID);

                this.result.Value = result;
            }
            else
            {
                LogError("Instance 'contentDatabase' is null!");
                // result names the output field here; the local result exists only in the if block
                // above.
                result.Value = null;
            }

            SetAsDone();
        }
    }
}
