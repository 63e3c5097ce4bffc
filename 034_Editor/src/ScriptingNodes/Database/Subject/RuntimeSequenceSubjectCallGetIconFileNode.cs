/*
 * Calls GetIconFile on a subject and passes the returned asset file to the result port, then calls
 * SetAsDone. With no subject, it logs an error, skips the call and outputs null.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Subject/Subject Get Icon File", "Returns the icon asset file for this subject.")]
    internal sealed class SubjectCallGetIconFile : ScriptAction
    {
        /// <summary>
        /// The Subject.
        /// </summary>
        [ScriptPort("subject", "The Subject.")]
        private InputPort<LibraryContent.Database.Subject> subject = new InputPort<LibraryContent.Database.Subject>();

        /// <summary>
        /// The icon asset file, if any.
        /// </summary>
        [ScriptPort("result", "The icon asset file, if any.")]
        private OutputPort<LibraryContent.Database.AssetFile> result = new OutputPort<LibraryContent.Database.AssetFile>();

        protected override void OnExecuted()
        {
            LibraryContent.Database.Subject subjectValue = subject.GetValue();
            
            if (subjectValue != null)
            {
                // The returned file, null included, goes to the port unchanged, and no HasIcon
                // check is made before the call.
                LibraryContent.Database.AssetFile assetFile = subjectValue.GetIconFile();
                
                result.Value = assetFile;
            }
            else
            {
                LogError("Instance 'subject' is null!");
                
                result.Value = null;
            }
            
            // Reached from both branches, so the null path also gets to SetAsDone.
            SetAsDone();
        }
    }
}
