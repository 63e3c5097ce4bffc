/*
 * Script action that resolves an integer subject ID to a Subject through GetSubjectByID and writes
 * it to result. When the database input is null, it logs an error and outputs null. Both branches
 * end in SetAsDone.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ContentDatabase/ContentDatabase Get Subject By ID", "Attempts to find a subject by its ID.")]
    sealed class ContentDatabaseCallGetSubjectByID : ScriptAction
    {
        [ScriptPort("contentDatabase", "The Content Database.")]
        private InputPort<ContentDatabase> contentDatabase = new InputPort<ContentDatabase>();
        [ScriptPort("subjectID", "The subject ID.")]
        private InputPort<int> subjectID = new InputPort<int>();
        [ScriptPort("result", "The found subject, if any.")]
        private OutputPort<Subject> result = new OutputPort<Subject>();

        protected override void OnExecuted()
        {
            ContentDatabase contentDatabase = this.contentDatabase.GetValue();
            // Read before the null check, so the ID is fetched even when the database is missing.
            int subjectID = this.subjectID.GetValue();

            if (contentDatabase != null)
            {
                Subject result = contentDatabase.GetSubjectByID(subjectID);

                this.result.Value = result;
            }
            else
            {
                LogError("Instance 'contentDatabase' is null!");
                // result is the output field here, since the local of that name is confined to the
                // if block.
                result.Value = null;
            }

            SetAsDone();
        }
    }
}
