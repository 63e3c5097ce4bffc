/*
 * Outputs a subject's IconFileID as an int, then calls SetAsDone. A null subject logs an error and
 * outputs 0.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Subject/Get/Get Subject IconFileID", "Gets the icon file id from a Subject.")]
    internal sealed class SubjectGetIconFileID : ScriptAction
    {
        /// <summary>
        /// The Subject.
        /// </summary>
        [ScriptPort("subject", "The Subject.")]
        private InputPort<LibraryContent.Database.Subject> subject = new InputPort<LibraryContent.Database.Subject>();

        /// <summary>
        /// The resulting icon file id from the Subject.
        /// </summary>
        [ScriptPort("iconFileID", "The resulting icon file id from the Subject.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            LibraryContent.Database.Subject subjectValue = subject.GetValue();
            
            if (subjectValue != null)
            {
                result.Value = subjectValue.IconFileID;
            }
            else
            {
                LogError("Instance 'subject' is null!");
                
                // 0 is written for the missing subject because an int port cannot hold null. A
                // subject whose IconFileID is 0 gives the same output.
                result.Value = 0;
            }

            // Shared by both branches, so a null subject still reaches it.
            SetAsDone();
        }
    }
}
