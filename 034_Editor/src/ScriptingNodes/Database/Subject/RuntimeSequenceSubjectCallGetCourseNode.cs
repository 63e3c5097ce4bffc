/*
 * Fetches the course at a given index from a subject. The subject and the index are both read from
 * input ports, GetCourse does the lookup, and the course is written to the result port before
 * SetAsDone. A null subject logs an error and outputs null.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Subject/Subject Get Course", "Returns the course at a specific index for this subject.")]
    internal sealed class SubjectCallGetCourse : ScriptAction
    {
        /// <summary>
        /// The Subject.
        /// </summary>
        [ScriptPort("subject", "The Subject.")]
        private InputPort<LibraryContent.Database.Subject> subject = new InputPort<LibraryContent.Database.Subject>();

        /// <summary>
        /// The course index.
        /// </summary>
        [ScriptPort("index", "The course index.")]
        private InputPort<int> index = new InputPort<int>();

        /// <summary>
        /// The course, if any.
        /// </summary>
        [ScriptPort("result", "The course, if any.")]
        private OutputPort<LibraryContent.Database.Course> result = new OutputPort<LibraryContent.Database.Course>();

        protected override void OnExecuted()
        {
            LibraryContent.Database.Subject subjectValue = subject.GetValue();
            // The index is passed through unchecked, so negative or too-large values are handled
            // by GetCourse, not here.
            int indexValue = index.GetValue();
            
            if (subjectValue != null)
            {
                LibraryContent.Database.Course course = subjectValue.GetCourse(indexValue);
                
                // Whatever GetCourse returns, null included, is forwarded unchanged.
                result.Value = course;
            }
            else
            {
                LogError("Instance 'subject' is null!");
                
                result.Value = null;
            }
            
            SetAsDone();
        }
    }
}
