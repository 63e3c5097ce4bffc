/*
 * Script action that outputs the int ContentCount of a LearningPath. A null path logs an error and
 * gives 0.
 */
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Gets the content count from a Learning Path.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/LearningPath/Get/Get LearningPath ContentCount", "Gets the content count from a Learning Path.")]
    internal sealed class LearningPathGetContentCount : ScriptAction
    {
        [ScriptPort("learningPath", "The Learning Path.")]
        private InputPort<LibraryContent.Database.LearningPath> learningPath = new InputPort<LibraryContent.Database.LearningPath>();

        [ScriptPort("contentCount", "The resulting content count from the Learning Path.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            LibraryContent.Database.LearningPath learningPath = this.learningPath.GetValue();
            if (learningPath != null)
            {
                // The count comes straight from the ContentCount member and is not computed here
                // from the Contents array.
                this.result.Value = learningPath.ContentCount;
            }
            else
            {
                LogError("Instance 'learningPath' is null!");
                // If this count bounds a 0-based loop over the indexed content lookup, the 0
                // fallback yields no iterations. The log alone records the missing path.
                this.result.Value = 0; 
            }
            SetAsDone();
        }
    }
}
