/*
 * Keeps the loaded progression and stats in step with the current account and profile, and moves
 * an old per-user progression file into them. Each frame Update reads the account ID and the
 * selected profile ID, using 0 for either when none is available, and reloads both stores when
 * that pair changes. After a reload it looks for a legacy JSON file for the pair. It converts that
 * file's course progress and exam entries into the new stores by mapping old string IDs to courses
 * and content, then deletes the file. The conversion methods write into the two store fields, so
 * Update must set those fields first.
 */
using System;
using System.IO;
using Accounts;
using LibraryContent;
using LibraryContent.Database;
using LibraryProgression;
using LibraryStats;
using Profiles;
using UnityEngine;
using Utils;

namespace LearningLibrary
{
    /// <summary>
    /// Loads user progression and stats
    /// </summary>
    [AddComponentMenu("LearningLibrary/Progression Loader")]
    public sealed class ProgressionLoader : MonoBehaviour
    {
        /// <summary>
        /// Fetched lazily in Update and retried every frame while still null.
        /// </summary>
        private AccountManager accountManager;

        private ProfilesManager profilesManager;

        /// <summary>
        /// Progression and stats for the last account/profile pair seen; a null value forces a
        /// reload on the next frame.
        /// </summary>
        private ProfileProgression profileProgression;

        private ProfileStats profileStats;

        private void Update()
        {
            if (accountManager == null)
            {
                accountManager = AccountManager.Instance();
            }

            if (profilesManager == null)
            {
                profilesManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);
            }

            // Zero stands for no signed-in account or no selected profile. The pair still selects
            // a store, for example (0, 0) when neither is available.
            long accountID = 0L;
            int profileID = 0;

            if (accountManager != null && accountManager.Information.AccountInformation != null)
            {
                accountID = accountManager.Information.AccountInformation.ID;
            }

            if (profilesManager != null && profilesManager.Selection != null && profilesManager.Selection.HasSelectedProfile)
            {
                profileID = profilesManager.Selection.SelectedProfile;
            }

            // Reloads only when the pair differs from the one the current stores were loaded for,
            // so the work below runs once per switch and not every frame.
            if (profileProgression == null || accountID != profileProgression.AccountID || profileID != profileProgression.ProfileID)
            {
                profileProgression = ProgressionManager.GetProfileProgression(accountID, profileID);

                profileStats = StatsManager.GetProfileStats(accountID, profileID);

                // Synchronization is turned on only when both IDs are positive; with either at 0
                // the stores are left as returned.
                if (accountID > 0L && profileID > 0)
                {
                    profileProgression.IsSynchronizationEnabled = true;
                    profileStats.IsSynchronizationEnabled = true;
                }

                // Conversion runs after both fields are assigned because the helper methods add
                // entries to them. On success both stores are saved so the converted data is kept.
                if (ConvertLegacyProgression(accountID, profileID))
                {
                    Debug.LogFormat("Converted the legacy progression for account {0} and profile {1}.", accountID, profileID);
                    profileProgression.SaveAndSynchronize();
                    profileStats.Save();
                }
            }
        }

        /// <summary>
        /// Returns true only when the legacy file existed and deserialized; a missing file returns
        /// false without touching anything.
        /// </summary>
        private bool ConvertLegacyProgression(long accountID, int profileID)
        {
            string rootPath = Path.GetFullPath(Application.persistentDataPath);

            rootPath = Path.Combine(rootPath, "learningpath.progression");

            // Example: account 0 and profile 2 give
            // persistentDataPath/learningpath.progression/learningpath.progression.nodes.guest.2,
            // while account 57 gives ...nodes.57.2.
            string userName = accountID > 0L ? accountID.ToString() : "guest";

            string fileName = string.Format("learningpath.progression.nodes.{0}.{1}", userName, profileID);

            string filePath = Path.Combine(rootPath, fileName);

            if (!File.Exists(filePath))
            {
                return false;
            }

            bool filesLoaded = false;

            try
            {
                using (FileStream stream = File.OpenRead(filePath))
                {
                    ProgressionData progressData;
                    if (Json.TryDeserialize(stream, false, out progressData))
                    {
                        filesLoaded = true;
                        ConvertLegacyProgression(progressData.progressionData);
                        ConvertLegacyProgression(progressData.examData);
                    }
                }

                // The file is deleted after the using block closes the stream, whether or not its
                // contents deserialized. An exception while reading or converting skips the
                // deletion and is logged, and the method still returns true if deserialization had
                // already succeeded.
                File.Delete(filePath);
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("Failed to convert old progression for account {0} with profile {1}.", accountID, profileID);
                Debug.LogException(ex);
            }

            return filesLoaded;
        }

        /// <summary>
        /// Converts course progress entries. Each ID is parsed into subject, course name and flat
        /// content index, the course is found by the legacy ID "subject.course", and the content is
        /// located by that index. An entry that fails any step is logged and skipped, and the rest
        /// are still converted.
        /// </summary>
        private void ConvertLegacyProgression(ProgressionEntry[] entries)
        {
            if (entries == null || entries.Length == 0)
            {
                return;
            }

            var contentDatabase = ContentApplication.ContentDatabase;
            for (int i = 0; i < entries.Length; i++)
            {
                ProgressionEntry entry = entries[i];
                string progressionID = entry.progressionID;

                string subjectName;
                string courseName;
                int contentIndex;

                if (!ParseLegacyProgressionID(progressionID, out subjectName, out courseName, out contentIndex))
                {
                    Debug.LogErrorFormat("Invalid progression ID: {0}", progressionID);
                    continue;
                }

                string legacyCourseID = GetLegacyCourseID(subjectName, courseName);

                Course course = contentDatabase.GetCourseByLegacyID(legacyCourseID);
                if (course == null)
                {
                    Debug.LogErrorFormat("Unable to find legacy course: {0}", legacyCourseID);
                    continue;
                }

                Content content = GetContentByIndex(course, contentIndex);
                if (content == null)
                {
                    Debug.LogErrorFormat("Unable to find the content with index [{0}] in course: {1} ({2})", contentIndex, course.SystemName, course.ID);
                    continue;
                }

                // Progression needs the parent learning path's index and the content's node index;
                // without a parent only the stats below are recorded.
                LibraryContent.Database.LearningPath parentLearningPath = content.Parent;
                if (parentLearningPath != null)
                {
                    profileProgression.AddProgression(
                        course.ID,
                        parentLearningPath.Index,
                        content.NodeIndex,
                        content.ID,
                        false);
                }
                else
                {
                    Debug.LogErrorFormat("Unable to add progression for content [{0}] without a parent learning path.", content.ID);
                }

                // Start and finish stats are added for every entry that resolved to content, even
                // when the progression step above was skipped.
                profileStats.AddStartEntry(content.ID);
                profileStats.AddFinishEntry(content.ID);
            }
        }

        /// <summary>
        /// Shape of the legacy JSON file: course progress entries and exam results, either of which
        /// may be absent or empty.
        /// </summary>
        private struct ProgressionData
        {
            public ProgressionEntry[] progressionData;
            public ExamResult[] examData;
        }

        [Serializable]
        private struct ProgressionEntry
        {
            public string progressionID;
            public int completedCount;
        }

        /// <summary>
        /// Converts exam results. Unlike progress entries, the course is looked up directly from
        /// the stored course ID, and the progression ID is parsed only for its content index.
        /// Results are reported with the course ID, the learning path index, the content ID and the
        /// stored answers.
        /// </summary>
        private void ConvertLegacyProgression(ExamResult[] examResults)
        {
            if (examResults == null || examResults.Length == 0)
            {
                return;
            }

            var contentDatabase = ContentApplication.ContentDatabase;
            for (int i = 0; i < examResults.Length; i++)
            {
                ExamResult entry = examResults[i];
                Course course = contentDatabase.GetCourseByLegacyID(entry.courseID);
                if (course == null)
                {
                    Debug.LogErrorFormat("Unable to find legacy course: {0}", entry.courseID);
                    continue;
                }

                string progressionID = entry.progressionID;

                string subjectName;
                string courseName;
                int contentIndex;

                if (!ParseLegacyProgressionID(progressionID, out subjectName, out courseName, out contentIndex))
                {
                    Debug.LogErrorFormat("Invalid progression ID: {0}", progressionID);
                    continue;
                }

                Content content = GetContentByIndex(course, contentIndex);
                if (content == null)
                {
                    Debug.LogErrorFormat("Unable to find content in course [{0}] with index: {1} (progression ID: {2})", course.ID, contentIndex, progressionID);
                    continue;
                }

                int courseID = course.ID;

                LibraryContent.Database.LearningPath parentLearningPath = content.Parent;
                if (parentLearningPath != null)
                {
                    int learningPathIndex = parentLearningPath.Index;
                    int nodeIndex = content.ID;
                    profileProgression.ReportExamResults(
                        course.ID,
                        parentLearningPath.Index,
                        content.ID,
                        entry.answers);
                }
                else
                {
                    Debug.LogErrorFormat("Unable to report exam results without a parent learning path for content: {0}", content.ID);
                }
            }
        }

        [Serializable]
        private struct ExamResult
        {
            public DateTime date;
            public string courseID;
            public int contentCourseindex;
            public string contentID;
            public int[] answers;
            public string progressionID;
            public int answerCount;
            public int correctCount;
            public float correctPercentage;
        }

        /// <summary>
        /// Maps a flat index across all learning paths of the course to one content item by
        /// subtracting each path's count in turn. Example: for paths holding 4 and 3 items, index 5
        /// skips the first path (5 becomes 1) and returns item 1 of the second. Index 7 or more
        /// runs past both and returns null, as does a course with no path array.
        /// </summary>
        private static Content GetContentByIndex(Course course, int contentIndex)
        {
            LibraryContent.Database.LearningPath[] paths = course.LearningPaths;
            if (paths == null)
            {
                return null;
            }

            for (int i = 0; i < paths.Length; i++)
            {
                LibraryContent.Database.LearningPath path = paths[i];

                if (contentIndex < path.ContentCount)
                {
                    return path.GetContent(contentIndex);
                }

                contentIndex -= path.ContentCount;
            }

            return null;
        }

        /// <summary>
        /// Example: "Math" and "Algebra" give "Math.Algebra".
        /// </summary>
        private static string GetLegacyCourseID(string subjectName, string courseName)
        {
            return string.Format("{0}.{1}", subjectName, courseName);
        }

        /// <summary>
        /// Splits an ID of the form subject.course_index at the first dot, then splits the rest at
        /// underscores and takes the first two pieces as course name and index. Example:
        /// "Math.Algebra_3" yields "Math", "Algebra" and 3; "Math.Algebra_3_x" also yields index 3.
        /// A missing dot, fewer than two pieces or a non-integer second piece returns false.
        /// </summary>
        private static bool ParseLegacyProgressionID(string progressionID, out string subjectName, out string courseName, out int contentIndex)
        {
            // The outputs are set up front so every failure path leaves them null and 0.
            subjectName = null;
            courseName = null;
            contentIndex = 0;

            if (string.IsNullOrEmpty(progressionID))
            {
                return false;
            }

            int indexOfDot = progressionID.IndexOf('.');
            if (indexOfDot == -1)
            {
                return false;
            }

            subjectName = progressionID.Substring(0, indexOfDot);
            string subject = progressionID.Substring(indexOfDot + 1);

            string[] arr = subject.Split('_');
            if (arr.Length >= 2)
            {
                courseName = arr[0];
                string contentIndexStr = arr[1];
                if (int.TryParse(contentIndexStr, out contentIndex))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
