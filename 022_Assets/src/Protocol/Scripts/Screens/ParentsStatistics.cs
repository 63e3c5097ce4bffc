/*
 * Builds a tree of progress counts for the selected profile: subject, then course, then learning
 * path, with contents counted at the path level. GetStatisticsForCurrentProfile resolves the
 * profile's progression and walks every subject. Each level creates its own node, sums its
 * children's five counters into itself, and keeps the child nodes in children. Exam results are
 * fetched once per course, sorted, and handed down to each of its paths. With no resolvable
 * progression, totals are still counted but completed content counts stay zero.
 */
using UnityEngine;
using System.Collections.Generic;
using Accounts;
using LibraryContent;
using LibraryContent.Database;
using LibraryProgression;

namespace ApplicationUI
{
    /// <summary>
    /// Class to retrieve content progression statistics.
    /// </summary>
    public static class ParentsStatistics
    {
        /// <summary>
        /// One node of the statistics tree; its id holds a subject, course or learning path ID
        /// depending on the level that built it, and its counts include everything beneath it.
        /// </summary>
        public class StatisticsData
        {
            /// <summary>
            /// Database id of this course node.
            /// </summary>
            public int id;

            /// <summary>
            /// Amount of contents under this course node.
            /// </summary>
            public int contentCount = 0;

            /// <summary>
            /// Amount of completed contens under this course node.
            /// </summary>
            public int completedContentCount = 0;

            /// <summary>
            /// Amount of workbooks or quizes under this course node.
            /// </summary>
            public int examinationCount = 0;

            /// <summary>
            /// Amount of completed workbooks or quizes under this course node.
            /// </summary>
            public int completedExaminationCount = 0;

            /// <summary>
            /// Amount of medals.
            /// </summary>
            public int medalCount = 0;

            /// <summary>
            /// Sub course nodes.
            /// </summary>
            public StatisticsData[] children = new StatisticsData[0];

            /// <summary>
            /// Fraction of content read. (Number between 0.0 and 1.0)
            /// </summary>
            public float Percentage
            {
                get
                {
                    return SafeDivide(completedContentCount, contentCount);
                }
            }

            /// <summary>
            /// Fraction of examinations completed. (Number between 0.0 and 1.0)
            /// </summary>
            public float ExaminationPercentage
            {
                get
                {
                    return SafeDivide(completedExaminationCount, examinationCount);
                }
            }

            /// <summary>
            /// Gives a 0 to 1 ratio for the percentage properties. Example: 3 of 4 gives 0.75,
            /// while 5 of 4 is clamped to 1.
            /// </summary>
            private static float SafeDivide(int x1, int x2)
            {
                // A node with nothing to count, such as a course with no examinations, reports 0
                // rather than dividing by zero.
                if (x2 == 0)
                { // devide by zero
                    return 0f;
                }
                return Mathf.Clamp01(x1 / (float)x2);
            }
        }

        /// <summary>
        /// Get current progression statistics.
        /// </summary>
		/// <returns>The statistics for current profile.</returns>
        public static StatisticsData[] GetStatisticsForCurrentProfile()
        {
            AccountManager account = AccountManager.Instance();
            Profiles.ProfilesManager profileManager = Profiles.ProfilesManager.GetProfileManager(Application.persistentDataPath);

            ProfileProgression progression = null;
            // Progression stays null when there is no account, no account information or no
            // selected profile.
            if (account != null && account.Information.AccountInformation != null && profileManager.Selection.HasSelectedProfile)
            {
                progression = ProgressionManager.GetProfileProgression(account.Information.AccountInformation.ID, profileManager.Selection.SelectedProfile);
            }

            ContentDatabase db = ContentApplication.ContentDatabase;

            Subject[] allsubjects = db.GetAllSubjects();
            // A null subject list yields an empty result array rather than failing.
            int subjectCount = (allsubjects != null) ? allsubjects.Length : 0;

            StatisticsData[] subjectProgresses = new StatisticsData[subjectCount];
            for (int i = 0; i < subjectCount; i++)
            {
                subjectProgresses[i] = GetProgressForSubject(allsubjects[i], progression);
            }
            return subjectProgresses;
        }

        /// <summary>
        /// The subject's totals are the plain sums of its course totals, so percentages are
        /// recomputed from the summed counts and are not averages of course percentages.
        /// </summary>
        public static StatisticsData GetProgressForSubject(Subject subject, ProfileProgression progression)
        {
            Course[] thisCourses = subject.Courses;
            int courseCount = (thisCourses != null) ? thisCourses.Length : 0;

            StatisticsData thisProgress = new StatisticsData();
            thisProgress.id = subject.ID;

            List<StatisticsData> courseProgresses = new List<StatisticsData>(courseCount);
            for (int i = 0; i < courseCount; i++)
            {
                StatisticsData progress = GetProgressForCourse(thisCourses[i], progression);

                thisProgress.contentCount += progress.contentCount;
                thisProgress.completedContentCount += progress.completedContentCount;
                thisProgress.examinationCount += progress.examinationCount;
                thisProgress.completedExaminationCount += progress.completedExaminationCount;
                thisProgress.medalCount += progress.medalCount;

                courseProgresses.Add(progress);
            }

            thisProgress.children = courseProgresses.ToArray();

            return thisProgress;
        }

        public static StatisticsData GetProgressForCourse(Course course, ProfileProgression progression)
        {
            LibraryContent.Database.LearningPath[] learningPaths = course.LearningPaths;
            int pathCount = (learningPaths != null) ? learningPaths.Length : 0;

            StatisticsData thisProgress = new StatisticsData();
            thisProgress.id = course.ID;

            List<StatisticsData> pathProgresses = new List<StatisticsData>(pathCount);
            // Exam results are looked up per course, sorted best first, and shared by every path
            // of the course; without progression they stay null and no examinations count as
            // completed.
            ProfileProgression.ExamResults[] examResults = null;
            if (progression != null)
            {
                examResults = progression.GetExamResultsForCourse(course.ID);
                ProfileProgression.ExamResults.SortResultsByBest(examResults);
            }
            for (int i = 0; i < pathCount; i++)
            {
                StatisticsData progress = GetProgressForLearningPath(learningPaths[i], examResults, progression);

                thisProgress.contentCount += progress.contentCount;
                thisProgress.completedContentCount += progress.completedContentCount;
                thisProgress.examinationCount += progress.examinationCount;
                thisProgress.completedExaminationCount += progress.completedExaminationCount;
                thisProgress.medalCount += progress.medalCount;

                pathProgresses.Add(progress);
            }

            thisProgress.children = pathProgresses.ToArray();

            return thisProgress;
        }

        public static StatisticsData GetProgressForLearningPath(LibraryContent.Database.LearningPath path, ProfileProgression.ExamResults[] exams, ProfileProgression progression)
        {
            Content[] contents = path.Contents;
            int contentCount = (contents != null) ? contents.Length : 0;

            StatisticsData thisProgress = new StatisticsData();
            thisProgress.id = path.ID;
            // The path's content total is the raw array length, so it counts every content item
            // whatever its media type.
            thisProgress.contentCount = contentCount;

            for (int i = 0; i < contentCount; i++)
            {
                Content content = contents[i];

                if (progression != null)
                {
                    // Completion is checked through the content's parent chain, the parent's index
                    // and the content's node index, together with the content ID.
                    bool read = progression.HasCompletedContent(content.Parent.Parent.ID, content.Parent.Index, content.NodeIndex, content.ID);
                    if (read)
                        thisProgress.completedContentCount++;
                }

                // Only examination media raise the examination total, but the completed check
                // below matches results by content ID alone.
                if (content.MediaType == MediaType.Examination)
                { // examination
                    thisProgress.examinationCount++;
                }

                int examResultsCount = (exams != null) ? exams.Length : 0;
                // The first matching result with a non-negative score counts as completion and
                // earns one medal; the break stops further results for the same content from
                // counting again. A matching result with a negative score is skipped and the
                // search goes on.
                for (int j = 0; j < examResultsCount; j++)
                {
                    if (exams[j].ContentID != content.ID)
                    {
                        continue;
                    }
                    if (exams[j].CorrectPercentage >= 0.0f)
                    { // is completed
                        thisProgress.completedExaminationCount++;
                        thisProgress.medalCount++;
                        break;
                    }
                }
            }

            return thisProgress;
        }
    }
}
