/*
 * Script action that retrieves all learning paths from a content database and outputs them as an
 * array.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ContentDatabase/ContentDatabase Get All Learning Paths", "Returns an array of all learning paths.")]
    internal sealed class ContentDatabaseCallGetAllLearningPaths : ScriptAction
    {
        [ScriptPort("contentDatabase", "The Content Database.")]
        private InputPort<ContentDatabase> contentDatabase = new InputPort<ContentDatabase>();

        /// <summary>
        /// The output type names LibraryContent.Database.LearningPath in full, so it binds to that
        /// namespace's type regardless of any other LearningPath type in scope.
        /// </summary>
        [ScriptPort("result", "An array of learning paths.")]
        private OutputPort<LibraryContent.Database.LearningPath[]> result = new OutputPort<LibraryContent.Database.LearningPath[]>();

        protected override void OnExecuted()
        {
            var contentDatabase = this.contentDatabase.GetValue();
            // A null database logs an error and outputs null instead of an array; the node still
            // finishes.
            if (contentDatabase != null)
            {
                var learningPaths = contentDatabase.GetAllLearningPaths();
                result.Value = learningPaths;
            }
            else
            {
                LogError("Instance 'contentDatabase' is null!");
                result.Value = default(LibraryContent.Database.LearningPath[]);
            }
            SetAsDone();
        }
    }
}
