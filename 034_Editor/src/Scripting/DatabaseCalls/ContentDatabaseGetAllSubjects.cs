/*
 * Script action that retrieves all subjects from a content database and outputs them as an array.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ContentDatabase/ContentDatabase Get All Subjects", "Returns an array of all subjects.")]
    internal sealed class ContentDatabaseCallGetAllSubjects : ScriptAction
    {
        [ScriptPort("contentDatabase", "The Content Database.")]
        private InputPort<ContentDatabase> contentDatabase = new InputPort<ContentDatabase>();

        [ScriptPort("result", "An array of subjects.")]
        private OutputPort<Subject[]> result = new OutputPort<Subject[]>();

        protected override void OnExecuted()
        {
            var contentDatabase = this.contentDatabase.GetValue();
            // When the database input is null, an error is logged and a null subject array is
            // output; the node finishes in both cases.
            if (contentDatabase != null)
            {
                var subjects = contentDatabase.GetAllSubjects();
                // Handed to the output as returned by GetAllSubjects, without copying.
                result.Value = subjects;
            }
            else
            {
                LogError("Instance 'contentDatabase' is null!");
                result.Value = default(Subject[]);
            }
            SetAsDone();
        }
    }
}
