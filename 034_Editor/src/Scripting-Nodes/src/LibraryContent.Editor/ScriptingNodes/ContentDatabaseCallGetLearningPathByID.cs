/*
 * Script action that looks up a learning path by integer ID on a ContentDatabase and writes it to
 * result. A null database is logged and outputs null. SetAsDone follows both branches.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ContentDatabase/ContentDatabase Get Learning Path By ID", "Attempts to find a learning path by its ID.")]
    sealed class ContentDatabaseCallGetLearningPathByID : ScriptAction
    {
        [ScriptPort("contentDatabase", "The Content Database.")]
        private InputPort<ContentDatabase> contentDatabase = new InputPort<ContentDatabase>();
        [ScriptPort("learningPathID", "The learning path ID.")]
        private InputPort<int> learningPathID = new InputPort<int>();
        [ScriptPort("result", "The found learning path, if any.")]
        private OutputPort<LibraryContent.Database.LearningPath> result = new OutputPort<LibraryContent.Database.LearningPath>();

        protected override void OnExecuted()
        {
            ContentDatabase contentDatabase = this.contentDatabase.GetValue();
            int learningPathID = this.learningPathID.GetValue();

            if (contentDatabase != null)
            {
                LibraryContent.Database.LearningPath result = contentDatabase.GetLearningPathByID(learningPathID);

                this.result.Value = result;
            }
            else
            {
                LogError("Instance 'contentDatabase' is null!");
                // Only the database is checked; the ID goes to GetLearningPathByID as given.
                result.Value = null;
            }

            SetAsDone();
        }
    }
}
