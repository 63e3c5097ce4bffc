/*
 * Script action that takes a LearningPath and an integer index and calls GetContent on the path
 * with that index. It outputs the returned Content. When the path is null, it logs an error and
 * outputs null.
 */
using System;
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    /// <summary>
    /// Returns the content at a specific index for this learning path.
    /// </summary>
    [ScriptNode("Actions/LibraryContent/Database/LearningPath/LearningPath Get Content", "Returns the content at a specific index for this learning path.")]
    internal sealed class LearningPathCallGetContent : ScriptAction
    {
        [ScriptPort("learningPath", "The Learning Path.")]
        private InputPort<LibraryContent.Database.LearningPath> learningPath = new InputPort<LibraryContent.Database.LearningPath>();

        [ScriptPort("index", "The content index.")]
        private InputPort<int> index = new InputPort<int>();

        [ScriptPort("result", "The content, if any.")]
        private OutputPort<Content> result = new OutputPort<Content>();

        protected override void OnExecuted()
        {
            LibraryContent.Database.LearningPath learningPath = this.learningPath.GetValue();
            // The index is read before the null test and passed straight through. This node does
            // no bounds checking, so the result for an index such as -1, or one equal to the
            // content count, is decided by LearningPath.GetContent.
            Int32 value = this.index.GetValue();

            if (learningPath != null)
            {                
                Content content = learningPath.GetContent(value);

                this.result.Value = content;
            }
            else
            {
                LogError("Instance 'learningPath' is null!");
                this.result.Value = null;
            }

            // Reached on both branches once the output is set.
            SetAsDone();
        }   
    }
}
