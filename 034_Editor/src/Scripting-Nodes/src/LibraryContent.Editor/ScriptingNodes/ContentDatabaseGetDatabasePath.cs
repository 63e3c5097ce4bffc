/*
 * Script action that copies a ContentDatabase's DatabasePath string to its output port and then
 * calls SetAsDone. A null database logs an error and outputs null. Downstream nodes see that the
 * same way as a database whose path is itself null.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ContentDatabase/Get/Get ContentDatabase DatabasePath", "Gets the database path from a Content Database.")]
    sealed class ContentDatabaseGetDatabasePath : ScriptAction
    {
        [ScriptPort("contentDatabase", "The Content Database.")]
        private InputPort<ContentDatabase> contentDatabase = new InputPort<ContentDatabase>();
        /// <summary>
        /// The port is exposed as databasePath; the field name result is internal only.
        /// </summary>
        [ScriptPort("databasePath", "The resulting database path from the Content Database.")]
        private OutputPort<string> result = new OutputPort<string>();

        protected override void OnExecuted()
        {
            ContentDatabase contentDatabase = this.contentDatabase.GetValue();

            if (contentDatabase != null)
            {
                string result = contentDatabase.DatabasePath;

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
