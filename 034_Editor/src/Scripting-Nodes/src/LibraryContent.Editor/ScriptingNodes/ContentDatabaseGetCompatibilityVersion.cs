/*
 * Script action that copies a ContentDatabase's CompatibilityVersion integer to its output port. A
 * null database logs an error and outputs 0. A downstream comparison therefore sees the same value
 * as it would for a database whose version really is 0.
 */
using CalmScript;
using LibraryContent;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ContentDatabase/Get/Get ContentDatabase CompatibilityVersion", "Gets the compatibility version from a Content Database.")]
    sealed class ContentDatabaseGetCompatibilityVersion : ScriptAction
    {
        [ScriptPort("contentDatabase", "The Content Database.")]
        private InputPort<ContentDatabase> contentDatabase = new InputPort<ContentDatabase>();
        /// <summary>
        /// The port's public name is compatibilityVersion, while the field is called result.
        /// </summary>
        [ScriptPort("compatibilityVersion", "The resulting compatibility version from the Content Database.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            ContentDatabase contentDatabase = this.contentDatabase.GetValue();

            if (contentDatabase != null)
            {
                int result = contentDatabase.CompatibilityVersion;

                this.result.Value = result;
            }
            else
            {
                LogError("Instance 'contentDatabase' is null!");
                result.Value = 0;
            }

            SetAsDone();
        }
    }
}
