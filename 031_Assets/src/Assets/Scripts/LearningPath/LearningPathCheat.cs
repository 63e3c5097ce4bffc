using System;

using UnityEngine;

using LibraryContent;
using LibraryContent.Database;

using Profiles;
using Localization;
using Accounts;

using LibraryProgression;

namespace LearningPath
{
	/// <summary>
	/// Learning path cheat helper class.
	/// </summary>
	public static class LearningPathCheat
	{
		/// <summary>
		/// Gets the selected profile.
		/// </summary>
		/// <returns>The selected profile.</returns>
		public static int GetSelectedProfile()
		{
			ProfilesManager profileManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);

			int profileID = -1;
			if (profileManager != null && profileManager.Selection.HasSelectedProfile)
			{
				profileID = profileManager.Selection.SelectedProfile;
			}
			else
			{
				Debug.LogWarning("No selected profile.");
			}

			return profileID;
		}

		/// <summary>
		/// Gets the account ID.
		/// </summary>
		/// <returns>The account ID.</returns>
		public static long GetAccountID()
		{
			AccountManager accountManager = AccountManager.Instance();

			long accountID = -1;

			if (accountManager != null && accountManager.Information.AccountInformation != null)
			{
				accountID = accountManager.Information.AccountInformation.ID;
			}
			else
			{
				Debug.LogWarning("No authenticated account.");
			}

			return accountID;
		}

		/// <summary>
		/// Gets the current course.
		/// </summary>
		/// <returns>The current course.</returns>
		public static Course GetCurrentCourse()
		{
			Course course = null;

			LearningPathProgression progression = UnityEngine.Object.FindObjectOfType<LearningPathProgression>();
			if (progression != null)
			{
				course = progression.Course;
			}

			return course;
		}

		/// <summary>
		/// Unlocks a course for the profile specified by accountId and profileId.
		/// </summary>
		/// <param name="accountID">Account ID.</param>
		/// <param name="profileID">Profile ID.</param>
		/// <param name="course">The course.</param>
		public static void UnlockCourse(long accountID, int profileID, Course course)
		{
			if (accountID < 0)
			{
				throw new ArgumentOutOfRangeException("accountID");
			}
			if (profileID < 0)
			{
				throw new ArgumentOutOfRangeException("profileID");
			}
			if (course == null)
			{
				throw new ArgumentNullException("course");
			}

			ProfileProgression progression = ProgressionManager.GetProfileProgression(accountID, profileID);
			progression.AddProgression(course.ID, course.LearningPaths.Length, 0, true);
			ForceProgressionReload(progression);
		}

		/// <summary>
		/// Forces the Learning Path to reastablish the learning path based on a new ProfileProgression data.
		/// </summary>
		/// <param name="profileProgression">Profile progression to update.</param>
		public static void ForceProgressionReload(ProfileProgression profileProgression)
		{
			LearningPathProgression progression = UnityEngine.Object.FindObjectOfType<LearningPathProgression>();
			if (progression != null)
			{
				progression.SetProfileProgression(profileProgression);
				progression.UpdateLearningPathProgress();
			}
			else
			{
				Debug.LogWarning("Couldn't reload progression data, didn't find any active learning path.");
			}
		}
	}
}
