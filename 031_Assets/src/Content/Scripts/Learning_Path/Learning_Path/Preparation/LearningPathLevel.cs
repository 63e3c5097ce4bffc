using LibraryContent.Database;
using LibraryProgression;

namespace LearningPath
{
    /// <summary>
    /// Represents a level in learning path
    /// </summary>
    internal class LearningPathLevel
    {
        /// <summary>
        /// Course of this level
        /// </summary>
        private Course course;

        /// <summary>
        /// Contents belongs to this level
        /// </summary>
        private Content[] contents;

        /// <summary>
        /// When multiple content button needs all contents
        /// </summary>
        private Content[][] contentNodes;

        /// <summary>
        /// Index of this level
        /// </summary>
        private int levelIndex;

        /// <summary>
        /// Node index start
        /// </summary>
        private int nodeIndexStart;

        /// <summary>
        /// Course in this level, this level will be prepare base on this course
        /// </summary>
        public Course Course
        {
            get { return course; }
            set { course = value; }
        }

        /// <summary>
        /// Contents belongs to this level
        /// </summary>
        public Content[] Contents
        {
            get { return contents; }
            set { contents = value; }
        }

        /// <summary>
        /// When multiple content button needs all contents
        /// </summary>
        public Content[][] ContentNodes
        {
            get { return contentNodes; }
        }

        /// <summary>
        /// Level index
        /// </summary>
        public int LevelIndex
        {
            get { return levelIndex; }
            set { levelIndex = value; }
        }

        public int NodeIndexStart
        {
            get { return nodeIndexStart; }
            set { nodeIndexStart = value; }
        }

        /// <summary>
        /// Call to prepare content nodes
        /// </summary>
        /// <param name="learningPath"></param>
        /// <param name="buttons"></param>
        public void PrepareContentNodes(LibraryContent.Database.LearningPath learningPath, ILearningPathButton[] buttons)
        {
            LearningPathNode[] nodes = learningPath.Nodes;
            int buttonCount = buttons != null ? buttons.Length : 0;
            contentNodes = new Content[buttonCount][];

            for (int i = 0; i < buttonCount; ++i)
            {
                ILearningPathButton button = buttons[i];
                if (i < nodes.Length)
                {
                    Content[] nodeContents = nodes[i].Contents;
                    if (button.IsMultipleContent())    // multiple content
                    {
                        contentNodes[i] = nodeContents;
                    }
                    else if (nodeContents.Length > 0)  // single content
                    {
                        contentNodes[i] = new Content[1] { nodeContents[0] };
                    }
                    else
                    {
                        contentNodes[i] = new Content[0];
                    }
                }
                else
                {
                    contentNodes[i] = new Content[0];
                }
            }
        }

        /// <summary>
        /// Test if progression indecate this level is completed
        /// </summary>
        /// <param name="profileProgression"></param>
        /// <returns></returns>
        public bool IsLevelCompleted(ProfileProgression profileProgression)
        {
            bool levelCompleted = false;
            if (profileProgression != null)
            {
                ProfileProgression.CourseProgression courseProgression = profileProgression.GetCourseProgression(this.course.ID);
                if (courseProgression != null)
                {
                    levelCompleted = this.levelIndex < courseProgression.LearningPathIndex;
                }
            }
            return levelCompleted;
        }
    }
}
