using System;
using System.Collections.Generic;

namespace Profiles
{
	/// <summary>
	/// Class to hold a list of profiles.
	/// </summary>
	public class ProfilesListing
	{
		/// <summary>
		/// Profile listing changed callback type.
		/// </summary>
		/// <param name="profileID">Profile id added or removed.</param>
		public delegate void ListingChangedCallback(int profileID);

		/// <summary>
		/// Executed when a new profile is added to the listing.
		/// </summary>
		public event ListingChangedCallback OnProfileAdded;

		/// <summary>
		/// Executed when a profile is removed from the listing.
		/// </summary>
		public event ListingChangedCallback OnProfileRemoved;

		/// <summary>
		/// Gets the profiles.
		/// </summary>
		/// <value>The profiles.</value>
		public IEnumerable<int> Profiles
		{
			get { return profiles; }
		}

		/// <summary>
		/// Adds a new profile with an unused profile id.
		/// </summary>
		/// <returns>Created profile ID.</returns>
		public int AddProfile()
		{
			var profileID = GetUnusedProfileID();
			profiles.Add(profileID);
			InvokeAddedEvent(profileID);
			return profileID;
		}

		/// <summary>
		/// Adds a profile with the given profile id.
		/// </summary>
		/// <returns><c>true</c> If profile is created with the given id; <c>false</c> if profile already exists.</returns>
		/// <param name="profileID">Profile ID.</param>
		public bool AddProfile(int profileID)
		{
			if (!profiles.Contains(profileID))
			{
				profiles.Add(profileID);
				InvokeAddedEvent(profileID);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Removes the profile with the given ID.
		/// </summary>
		/// <param name="profileID">Profile ID to remove.</param>
		/// <exception cref="InvalidOperationException">Thrown when trying to remove a profile that doesn't exist.</exception>
		public void RemoveProfile(int profileID)
		{
			if (!profiles.Contains(profileID))
			{
				var exceptionMessage = String.Format("can't remove profile with ID {0} since it's not existing.", profileID);
				throw new System.InvalidOperationException(exceptionMessage);
			}

			profiles.Remove(profileID);

			var profileRemovedCallback = OnProfileRemoved;
			if(profileRemovedCallback != null)
			{
				profileRemovedCallback(profileID);
			}
		}

		private int GetUnusedProfileID()
		{
			var profileID = 0;
			while (profiles.Contains(profileID)) 
			{
				profileID++;
			}
			return profileID;
		}

		private void InvokeAddedEvent(int profileID)
		{
			var onAdded = OnProfileAdded;
			if (onAdded != null)
			{
				onAdded(profileID);
			}
		}

		List<int> profiles = new List<int>();
	}
}
