/*
 * Routes script flow on a subject's HasIcon flag instead of writing an output: true takes the true
 * branch and false takes the false branch. A null subject logs an error and also takes the false
 * branch.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Subject/Get/Get Subject HasIcon", "Gets the has icon from a Subject.")]
    internal sealed class SubjectGetHasIcon : BranchScriptAction
    {
        /// <summary>
        /// The Subject.
        /// </summary>
        [ScriptPort("subject", "The Subject.")]
        private InputPort<LibraryContent.Database.Subject> subject = new InputPort<LibraryContent.Database.Subject>();

        protected override void OnExecuted()
        {
            LibraryContent.Database.Subject subjectValue = subject.GetValue();
            
            if (subjectValue != null)
            {
                if (subjectValue.HasIcon)
                {
                    ExecuteOnTrue();
                }
                else
                {
                    ExecuteOnFalse();
                }
            }
            else
            {
                LogError("Instance 'subject' is null!");
                
                // Sharing the false branch means a missing subject and a false HasIcon lead to the
                // same downstream nodes.
                ExecuteOnFalse();
            }
        }
    }
}
