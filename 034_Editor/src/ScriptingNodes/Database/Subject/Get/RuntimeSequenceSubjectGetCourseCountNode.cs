/*
 * Reads a subject's CourseCount into an int output, then calls SetAsDone. A null subject logs an
 * error and yields 0.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/Subject/Get/Get Subject CourseCount", "Gets the course count from a Subject.")]
    internal sealed class SubjectGetCourseCount : ScriptAction
    {
        /// <summary>
        /// The Subject.
        /// </summary>
        [ScriptPort("subject", "The Subject.")]
        private InputPort<LibraryContent.Database.Subject> subject = new InputPort<LibraryContent.Database.Subject>();

        /// <summary>
        /// The resulting course count from the Subject.
        /// </summary>
        [ScriptPort("courseCount", "The resulting course count from the Subject.")]
        private OutputPort<int> result = new OutputPort<int>();

        /// <summary>
        /// Runs each time the action fires, and the node keeps no fields beyond its ports between
        /// runs.
        /// </summary>
        protected override void OnExecuted()
        {
            LibraryContent.Database.Subject subjectValue = subject.GetValue();
            
            if (subjectValue != null)
            {
                result.Value = subjectValue.CourseCount;
            }
            else
            {
                LogError("Instance 'subject' is null!");
                
                // 0 is the fallback for a null subject. It can't be told apart from a subject
                // whose CourseCount is 0; only the logged error shows which case occurred.
                result.Value = 0;
            }
            
            SetAsDone();
        }
    }
}
