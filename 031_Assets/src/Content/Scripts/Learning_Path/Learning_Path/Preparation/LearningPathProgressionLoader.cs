using System;

using UnityEngine;

using Accounts;
using Profiles;
using LibraryProgression;

namespace LearningPath
{
    /// <summary>
    /// Learning path progression loader
    /// Loader that reads current progression, corrects it, and updates LearningPathProgression
    /// </summary>
    internal class LearningPathProgressionLoader
    {
        /// <summary>
        /// Reference to profiles manager of the application
        /// </summary>
        private ProfilesManager profilesManager;

        /// <summary>
        /// Reference to account manager of the application
        /// </summary>
        private AccountManager accountManager;

        /// <summary>
        /// Last full sync date of profile progression this loader reads
        /// </summary>
        private DateTime lastProgressionFullSyncDate = DateTime.MinValue;

        /// <summary>
        /// Profile progression this loader reads
        /// </summary>
        private ProfileProgression profileProgression;

        /// <summary>
        /// Path progression this loader updates
        /// </summary>
        private LearningPathProgression pathProgression;

        /// <summary>
        /// Test if progression have updated
        /// </summary>
        public bool HasProgressUpdated
        {
            get { return profileProgression != null && profileProgression.LastFullSynchronizeDate > lastProgressionFullSyncDate; }
        }

        public LearningPathProgressionLoader(LearningPathProgression pathProgression)
        {
            this.pathProgression = pathProgression;
        }

        /// <summary>
        /// Locate profiles manager
        /// </summary>
        private void GetProfilesManager()
        {
            profilesManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);
        }

        /// <summary>
        /// Locate account manager
        /// </summary>
        private void GetAccountManager()
        {
            accountManager = AccountManager.Instance();
        }

        /// <summary>
        /// Correct progression element by element
        /// Learning path progression works with the assumption that non-finished node
        /// may have prupose not expressed in database progression
        /// Thus when loaded, ignore those non-finished node after first unfinished node
        /// and treat those non-finished node as finished
        /// If this is the last node in the path, force next path
        /// </summary>
        private void CorrectProgression()
        {
            if (profileProgression == null)
                return;

            LibraryContent.Database.Course[] courses = LibraryContent.ContentApplication.ContentDatabase.GetAllCourses();
            int courseCount = courses.Length;
            for (int i = 0; i < courseCount; ++i)
            {
                LibraryContent.Database.Course course = courses[i];
                LibraryContent.Database.LearningPath[] learningPaths = course.LearningPaths;
                ProfileProgression.CourseProgression courseProgression = profileProgression.GetCourseProgression(courses[i].ID);

                // skip no progression
                if (courseProgression == null)
                    continue;

                // correct progress but progression not up to date with node / content node structure
                if (courseProgression.LearningPathIndex < learningPaths.Length)
                {
                    LibraryContent.Database.LearningPath learningPath = learningPaths[courseProgression.LearningPathIndex];
                    LibraryContent.Database.LearningPathNode[] nodes = learningPath.Nodes;
                    if (courseProgression.NodeIndex < nodes.Length)
                    {
                        LibraryContent.Database.LearningPathNode node = nodes[courseProgression.NodeIndex];
                        int[] contentIDs = GetContentIDs(node.Contents);
                        if (courseProgression.HasCompletedNode(learningPath.Index, node.Index, contentIDs))
                        {
                            profileProgression.AddProgression(course.ID, learningPath.Index, node.Index + 1, false);
                        }
                    }

                    // last node is completed, move onto next path
                    if (courseProgression.NodeIndex >= nodes.Length)
                    {
                        profileProgression.AddProgression(course.ID, learningPath.Index + 1, 0, false);
                    }
                }
            }
            profileProgression.SaveAndSynchronize();
        }

        /// <summary>
        /// Transform content data into content IDs
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private static int[] GetContentIDs(LibraryContent.Database.Content[] content)
        {
            int contentCount = content.Length;
            int[] contentIDs = new int[contentCount];
            for (int i = 0; i < contentCount; ++i)
            {
                contentIDs[i] = content[i].ID;
            }
            return contentIDs;
        }

        /// <summary>
        /// Reload if profile changed
        /// </summary>
        public void ReloadIfProfileChanged()
        {
            if (profilesManager == null)
                GetProfilesManager();

            if (accountManager == null)
                GetAccountManager();

            long accountID = 0;
            if (accountManager != null && accountManager.Information.AccountInformation != null)
            {
                accountID = accountManager.Information.AccountInformation.ID;
            }

            int profileID = 0;
            if (profilesManager != null && profilesManager.Selection.HasSelectedProfile)
            {
                profileID = profilesManager.Selection.SelectedProfile;
            }

            if (profileProgression == null || profileID != profileProgression.ProfileID || accountID != profileProgression.AccountID)
            {
                profileProgression = ProgressionManager.GetProfileProgression(accountID, profileID);
                lastProgressionFullSyncDate = profileProgression.LastFullSynchronizeDate;
                CorrectProgression();
                pathProgression.SetProfileProgression(profileProgression);
                pathProgression.UpdateLearningPathProgress();
            }
        }

        /// <summary>
        /// Reload progression
        /// </summary>
        public void Reload()
        {
            if (profileProgression != null)
            {
                profileProgression.Reload();
                CorrectProgression();
                lastProgressionFullSyncDate = profileProgression.LastFullSynchronizeDate;
            }
            else
            {
                lastProgressionFullSyncDate = DateTime.MinValue;
            }

            pathProgression.SetProfileProgression(profileProgression);
            pathProgression.UpdateLearningPathProgress();
        }
    }
}
