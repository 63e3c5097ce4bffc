namespace Profiles
{
	/// <summary>
	/// Class to hold a selected profile.
	/// </summary>
	public class ProfileSelection
	{
		/// <summary>
		/// If there is a profile selected right now.
		/// </summary>
		/// <value><c>true</c> If there is a profile already selected; otherwise, <c>false</c>.</value>
		public bool HasSelectedProfile
		{
			get { return selectedProfileID != -1; }
		}

		/// <summary>
		/// The selected profile ID.
		/// </summary>
		/// <value>The selected profile.</value>
		public int SelectedProfile
		{
			get { return selectedProfileID; }
		}

		/// <summary>
		/// Selects the profile with the given id.
		/// </summary>
		/// <param name="profileID">Profile id to select.</param>
		public void SelectProfile(int profileID)
		{
			selectedProfileID = profileID;
		}

		/// <summary>
		/// Deselect the currently selected profile.
		/// </summary>
		public void Deselect()
		{
			selectedProfileID = -1;
		}

		int selectedProfileID = -1;
	}
}
