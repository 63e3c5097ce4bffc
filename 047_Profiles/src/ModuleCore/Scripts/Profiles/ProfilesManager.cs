using System.Collections.Generic;

namespace Profiles
{
	/// <summary>
	/// Main manager class to access the profiles system.
	/// </summary>
	public class ProfilesManager
	{
		/// <summary>
		/// Gets the profile manager for the specifid path.
		/// </summary>
		/// <returns>The profile manager.</returns>
		/// <param name="persistentDataPath">Persistent data path.</param>
		public static ProfilesManager GetProfileManager(string persistentDataPath)
		{
			ProfilesManager profileManager = null;
			if(!profileManagers.TryGetValue(persistentDataPath, out profileManager))
			{
				profileManager = new ProfilesManager(persistentDataPath);
				profileManagers[persistentDataPath] = profileManager;
			}
			return profileManager;
		}
		/// <summary>
		/// Gets the profiles data for this profiles manager.
		/// </summary>
		/// <value>The profiles data.</value>
		public ProfilesData Data
		{
			get { return data; }
		}

		/// <summary>
		/// Gets the profiles listing.
		/// </summary>
		/// <value>The profiles listing.</value>
		public ProfilesListing Listing
		{
			get { return listing; }
		}

		/// <summary>
		/// Gets the profiles persistence.
		/// </summary>
		/// <value>The profiles persistence.</value>
		public ProfilesPersistence Persistence
		{
			get { return persistence; }
		}

		/// <summary>
		/// Gets the profiles selection.
		/// </summary>
		/// <value>The profiles selection.</value>
		public ProfileSelection Selection
		{
			get { return selection; }
		}

		private ProfilesManager(string persistentDataPath)
		{
			data = new ProfilesData();
			listing = new ProfilesListing();
			persistence = new ProfilesPersistence(persistentDataPath);
			selection = new ProfileSelection();

			LoadFromPersistentData();
		}

		void LoadFromPersistentData()
		{
			var profilesWithData = persistence.ProfilesWithData;
			foreach (var profileID in profilesWithData) 
			{
				listing.AddProfile(profileID);

				var profileDataBytes = persistence.ReadData(profileID);
				var profileData = ProfilesData.ProfileData.FromBytes(profileDataBytes);
				if (profileData != null)
				{
					data.SetProfileName(profileID, profileData.Name);
					data.SetProfilePicture(profileID, profileData.Picture);
					data.SetAgeYears(profileID, profileData.AgeYears);
					data.SetGender(profileID, profileData.Gender);
					data.SetCharacterIndex(profileID, profileData.CharacterIndex);
					data.SetSelectedCourse(profileID, profileData.SelectedCourse);
					data.SetSelectedSubject(profileID, profileData.SelectedSubject);
				}
			}

			selection.SelectProfile(persistence.SelectedProfile);
		}

		private ProfilesData data;
		private ProfilesListing listing;
		private ProfilesPersistence persistence;
		private ProfileSelection selection;

		private static Dictionary<string, ProfilesManager> profileManagers = new Dictionary<string, ProfilesManager>();
	}
}
