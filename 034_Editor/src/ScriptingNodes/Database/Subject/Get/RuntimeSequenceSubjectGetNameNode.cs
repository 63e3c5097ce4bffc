/*
 * Outputs a subject's Name through the name port, then calls SetAsDone. A null subject logs an
 * error and outputs null instead.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Subject/Get/Get Subject Name", "Gets the name from a Subject.")]
    internal sealed class SubjectGetName : ScriptAction
    {
        /// <summary>
        /// The Subject.
        /// </summary>
        [ScriptPort("subject", "The Subject.")]
        private InputPort<LibraryContent.Database.Subject> subject = new InputPort<LibraryContent.Database.Subject>();

        /// <summary>
        /// The resulting name from the Subject.
        /// </summary>
        [ScriptPort("name", "The resulting name from the Subject.")]
        private OutputPort<string> result = new OutputPort<string>();

        protected override void OnExecuted()
        {
            LibraryContent.Database.Subject subjectValue = subject.GetValue();
            
            if (subjectValue != null)
            {
                result.Value = subjectValue.Name;
            }
            else
            {
                LogError("Instance 'subject' is null!");
                
                // Null signals the missing subject. A subject whose Name is null produces the same
                // output, so only the logged error tells the two apart.
                result.Value = null;
            }
            
            // Reached from both branches.
            SetAsDone();
        }
    }
}
