/*
 * Script action that finds a Course by its legacy ID through GetCourseByLegacyID. Unlike the
 * integer ID in the by-ID course lookup, this ID is a string. The string is forwarded unchecked;
 * only a null database is caught, logged and turned into a null result.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ContentDatabase/ContentDatabase Get Course By Legacy ID", "Attempts to find a course by its legacy ID.")]
    sealed class ContentDatabaseCallGetCourseByLegacyID : ScriptAction
    {
        [ScriptPort("contentDatabase", "The Content Database.")]
        private InputPort<ContentDatabase> contentDatabase = new InputPort<ContentDatabase>();
        [ScriptPort("courseID", "The legacy course ID.")]
        private InputPort<string> courseID = new InputPort<string>();
        [ScriptPort("result", "The found course, if any.")]
        private OutputPort<Course> result = new OutputPort<Course>();

        protected override void OnExecuted()
        {
            ContentDatabase contentDatabase = this.contentDatabase.GetValue();
            // The port is named courseID like the integer variant's, though here it carries the
            // legacy string.
            string courseID = this.courseID.GetValue();

            if (contentDatabase != null)
            {
                Course result = contentDatabase.GetCourseByLegacyID(courseID);

                this.result.Value = result;
            }
            else
            {
                LogError("Instance 'contentDatabase' is null!");
                result.Value = null;
            }

            SetAsDone();
        }
    }
}
