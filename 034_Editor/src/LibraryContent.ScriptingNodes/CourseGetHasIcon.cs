/*
 * Branching script node that routes flow by a Course's HasIcon flag instead of writing an output
 * value.
 */
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the has icon from a Course.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/Course/Get/Get Course HasIcon", "Gets the has icon from a Course.")]
    internal sealed class CourseGetHasIcon : BranchScriptAction
    {
        [ScriptPort("course", "The Course.")]
        private InputPort<Course> course = new InputPort<Course>();

        protected override void OnExecuted()
        {
            Course course = this.course.GetValue();
            if (course != null)
            {
                // Only a value equal to true takes the true branch; any other value goes to the
                // false branch.
                if (course.HasIcon == true)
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
                LogError("Instance 'course' is null!");
                // A missing course also takes the false branch, so later nodes cannot tell "no
                // course" from "no icon" except through the logged error.
                ExecuteOnFalse();
            }
        }
    }
}
