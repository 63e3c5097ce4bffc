/*
 * Script action that outputs the int Index of a LearningPath. When the path input is null, it logs
 * an error and outputs 0.
 */
using System;
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the index from a Learning Path.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/LearningPath/Get/Get LearningPath Index", "Gets the index from a Learning Path.")]
    internal sealed class LearningPathGetIndex : ScriptAction
    {
        [ScriptPort("learningPath", "The Learning Path.")]
        private InputPort<LibraryContent.Database.LearningPath> learningPath = new InputPort<LibraryContent.Database.LearningPath>();

        [ScriptPort("index", "The resulting index from the Learning Path.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            LibraryContent.Database.LearningPath learningPath = this.learningPath.GetValue();
            if (learningPath != null)
            {
                // Only the path's own Index member is read; nothing is computed here from the
                // path's position in its Course.
                this.result.Value = learningPath.Index;
            }
            else
            {
                LogError("Instance 'learningPath' is null!");
                // 0 may equal a real Index value, so a 0 result alone does not show whether the
                // path was present. The logged error is the only signal.
                this.result.Value = 0; 
            }
            SetAsDone();
        }
    }
}
