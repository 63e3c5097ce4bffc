/*
 * Branch action that routes execution by a ContentDatabase's FailedToLoad flag: true takes the
 * true branch and false the false branch. A null database is logged and also takes the false
 * branch, so that branch alone does not mean the database loaded.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ContentDatabase/Get/Get ContentDatabase FailedToLoad", "Gets the failed to load from a Content Database.")]
    sealed class ContentDatabaseGetFailedToLoad : BranchScriptAction
    {
        [ScriptPort("contentDatabase", "The Content Database.")]
        private InputPort<ContentDatabase> contentDatabase = new InputPort<ContentDatabase>();

        protected override void OnExecuted()
        {
            ContentDatabase contentDatabase = this.contentDatabase.GetValue();

            if (contentDatabase != null)
            {
                if (contentDatabase.FailedToLoad)
                    ExecuteOnTrue();
                else
                    ExecuteOnFalse();
            }
            else
            {
                LogError("Instance 'contentDatabase' is null!");
                // Unlike the value nodes, every path here ends in ExecuteOnTrue or ExecuteOnFalse
                // rather than SetAsDone.
                ExecuteOnFalse();
            }
        }
    }
}
