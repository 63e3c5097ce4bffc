/*
 * Wraps a learning path node's contents as MasteryContent items and records once, at construction,
 * whether any of them is an exam. CompletedContentCount climbs from the node to its path and from
 * the path to its course. That gives the course ID, path index and node index the progression
 * needs to look up each content item's completion.
 */
using LibraryContent;
using LibraryContent.Database;
using LibraryProgression;

namespace ApplicationUI
{
    public class MasteryNode
    {
        public MasteryNode(LearningPathNode learningPathNode)
        {
            this.learningPathNode = learningPathNode;
            contents = CreateContents(learningPathNode);

            // determine if node contains an examination
            for (int i = 0; i < contents.Length; i++)
            {
                if (contents[i].IsExam)
                {
                    containsExam = true;
                    break;
                }
            }
        }

        public LearningPathNode LearningPathNode
        {
            get { return learningPathNode; }
        }

        public MasteryContent[] Content
        {
            get { return contents; }
        }

        public bool ContainsExam
        {
            get { return containsExam; }
        }

        private static MasteryContent[] CreateContents(LearningPathNode learningPathNode)
        {
            Content[] allContent = learningPathNode.Contents;
            // Keeps the node's content order, which in turn sets the order of exams in
            // MasteryLevel.
            MasteryContent[] contents = new MasteryContent[allContent.Length];

            for (int i = 0; i < allContent.Length; i++)
            {
                Content content = allContent[i];

                contents[i] = new MasteryContent(content);
            }

            return contents;
        }

        /// <summary>
        /// Expects a non-null progression and a node whose parent path and course are set.
        /// MasteryLevel checks the progression for null before calling.
        /// </summary>
        public int CompletedContentCount(ProfileProgression profileProgression)
        {
            int numCompletedContent = 0;
            LibraryContent.Database.LearningPath parentPath = learningPathNode.Parent;
            int pathIndex = parentPath.Index;
            Course parentCourse = parentPath.Parent;
            int courseID = parentCourse.ID;
            int nodeIndex = learningPathNode.Index;

            for (int i = 0; i < contents.Length; i++)
            {
                Content content = contents[i].Content;

                // Each item is checked by its own content ID under the same course, path and node
                // key, so the result ranges from 0 to the number of items.
                if (profileProgression.HasCompletedContent(courseID, pathIndex, nodeIndex, content.ID))
                {
                    numCompletedContent++;
                }
            }

            return numCompletedContent;
        }

        private LearningPathNode learningPathNode;
        private MasteryContent[] contents;
        private bool containsExam;
    }
}
