/*
 * Turns one learning path into mastery nodes, counts their content and exams, and creates one
 * MasteryExam for every exam content item. UpdateProgress then refreshes the completed-content
 * count from a progression. For each exam it also loads the three oldest recorded attempts for
 * that content ID into the exam's answer slots. The constructor order matters: the nodes must
 * exist before counting and exam creation, because both walk the node array.
 */
using System;
using System.Collections.Generic;
using LibraryContent.Database;
using LibraryProgression;

namespace ApplicationUI
{
    public class MasteryLevel
    {
        public MasteryLevel(LibraryContent.Database.LearningPath learningPath, string name)
        {
            this.learningPath = learningPath;
            levelName = name;
            nodes = CreateNodes(learningPath);

            contentCount = CountContentAndExams(out examCount);
            exams = CreateExams();
        }

        public LibraryContent.Database.LearningPath LearningPath
        {
            get { return learningPath; }
        }

        public string LevelName
        {
            get { return levelName; }
        }

        public MasteryNode[] Nodes
        {
            get { return nodes; }
        }

        public MasteryExam[] Exams
        {
            get { return exams; }
        }

        public int ExamCount
        {
            get { return examCount; }
        }

        public int ContentCount
        {
            get { return contentCount; }
        }

        public int CompletedContentCount
        {
            get { return completedContentCount; }
        }

        public void UpdateProgress(int courseID, ProfileProgression profileProgression)
        {
            completedContentCount = CountCompletedContent(profileProgression);
            // A null progression yields null results, and every exam is then cleared below.
            ProfileProgression.ExamResults[] results = profileProgression != null ? profileProgression.GetExamResultsForCourse(courseID) : null;

            for (int i = 0; i < exams.Length; i++)
            {
                if (results != null)
                {
                    int contentID = exams[i].ContentID;
                    // Results are filtered per exam from the course's full list, so each exam
                    // rescans all results.
                    ProfileProgression.ExamResults[] sortedResults = GetSortedExaminationResults(results, contentID);

                    if (sortedResults.Length > 0)
                    {
                        // Slots are filled oldest first. With two results, slots 0 and 1 get them
                        // and slot 2 is cleared; with five results, only the three oldest are
                        // kept.
                        for (int r = 0; r < 3; r++)
                        {
                            if (r < sortedResults.Length)
                            {
                                exams[i].UpdateAnswers(r, sortedResults[r]);
                            }
                            else
                            {
                                exams[i].ClearAnswers(r);
                            }
                        }
                    }
                    else
                    {
                        // No attempts for this exam resets all three slots and the done flag.
                        exams[i].ClearAnswers();
                    }
                }
                else
                {
                    exams[i].ClearAnswers();
                }
            }
        }

        private static MasteryNode[] CreateNodes(LibraryContent.Database.LearningPath learningPath)
        {
            LearningPathNode[] learningPathNodes = learningPath.Nodes;
            MasteryNode[] nodes = new MasteryNode[learningPathNodes.Length];

            for (int i = 0; i < learningPathNodes.Length; i++)
            {
                nodes[i] = new MasteryNode(learningPathNodes[i]);
            }

            return nodes;
        }

        private ProfileProgression.ExamResults[] GetSortedExaminationResults(ProfileProgression.ExamResults[] results, int contentID)
        {
            List<ProfileProgression.ExamResults> filteredResults = new List<ProfileProgression.ExamResults>();
            int numResults = (results != null) ? results.Length : 0;

            for (int i = 0; i < numResults; i++)
            {
                if (results[i].ContentID == contentID)
                {
                    filteredResults.Add(results[i]);
                }
            }

            // Sorts ascending by date, so index 0 is the earliest attempt. List.Sort is not
            // stable, so attempts with equal dates may come out in either order.
            filteredResults.Sort((ProfileProgression.ExamResults a, ProfileProgression.ExamResults b) => {
                return DateTime.Compare(a.Date, b.Date);
            });

            return filteredResults.ToArray();
        }

        private int CountContentAndExams(out int examCount)
        {
            examCount = 0;
            int contentCount = 0;

            for (int i = 0; i < nodes.Length; i++)
            {
                // Counts nodes that hold at least one exam, not exam items. A node with two exam
                // contents adds 1 here but yields 2 entries in Exams.
                if (nodes[i].ContainsExam) examCount += 1;
                // Exam items are included in the content total as well.
                contentCount += nodes[i].Content.Length;
            }

            return contentCount;
        }

        private MasteryExam[] CreateExams()
        {
            List<MasteryExam> examList = new List<MasteryExam>();

            for (int i = 0; i < nodes.Length; i++)
            {
                // Nodes with no exams are skipped. Within exam nodes, only items whose media type
                // is Exam become exams, in node order and then content order.
                if (!nodes[i].ContainsExam) continue;

                for (int j = 0; j < nodes[i].Content.Length; j++)
                {
                    MasteryContent content = nodes[i].Content[j];
                    if (!content.IsExam) continue;

                    MasteryExam exam = new MasteryExam(content.ContentID);

                    // An exam whose content has no parameters keeps an empty keyword array.
                    if (content.Parameters != null)
                    {
                        exam.UpdateKeywords(content.Parameters);
                    }

                    examList.Add(exam);
                }
            }

            return examList.ToArray();
        }

        private int CountCompletedContent(ProfileProgression profileProgression)
        {
            // A null progression counts as nothing completed, which also keeps MasteryNode from
            // being called with null.
            if (profileProgression == null) return 0;

            int numCompletedContent = 0;

            for (int i = 0; i < nodes.Length; i++)
            {
                numCompletedContent += nodes[i].CompletedContentCount(profileProgression);
            }

            return numCompletedContent;
        }

        private string levelName = string.Empty;
        private LibraryContent.Database.LearningPath learningPath;
        private MasteryNode[] nodes;
        private MasteryExam[] exams;

        private int examCount;
        private int contentCount;
        private int completedContentCount;
    }
}
