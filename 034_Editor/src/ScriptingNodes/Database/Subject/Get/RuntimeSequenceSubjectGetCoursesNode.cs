/*
 * Passes a subject's Courses array to the courses output, then calls SetAsDone. A null subject
 * logs an error and outputs null.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Subject/Get/Get Subject Courses", "Gets the courses from a Subject.")]
    internal sealed class SubjectGetCourses : ScriptAction
    {
        /// <summary>
        /// The Subject.
        /// </summary>
        [ScriptPort("subject", "The Subject.")]
        private InputPort<LibraryContent.Database.Subject> subject = new InputPort<LibraryContent.Database.Subject>();

        /// <summary>
        /// The resulting courses from the Subject.
        /// </summary>
        [ScriptPort("courses", "The resulting courses from the Subject.")]
        private OutputPort<LibraryContent.Database.Course[]> result = new OutputPort<LibraryContent.Database.Course[]>();

        protected override void OnExecuted()
        {
            LibraryContent.Database.Subject subjectValue = subject.GetValue();
            
            if (subjectValue != null)
            {
                // The array is forwarded as the property returns it, with no copy or filtering in
                // this node.
                result.Value = subjectValue.Courses;
            }
            else
            {
                LogError("Instance 'subject' is null!");
                
                // Null marks the missing subject. Except for the logged error, it can't be told
                // apart from a subject whose Courses is null.
                result.Value = null;
            }
            
            SetAsDone();
        }
    }
}
