using System;
using System.IO;
using System.Collections.Generic;

namespace Profiles
{
	/// <summary>
	/// Profiles persistence class, used to store the profiles data across sessions.
	/// </summary>
	public class ProfilesPersistence
	{
		/// <summary>
		/// Only constructor, initializes persistence at the given path.
		/// </summary>
		/// <param name="persistentDataPath">Persistent data path.</param>
		public ProfilesPersistence(string persistentDataPath)
		{
			this.persistentDataPath = persistentDataPath;

			UpdateDataDirectoryPath();
			FindProfileDataFileIDs();
			ReadSelectedProfile();
		}

		/// <summary>
		/// Gets the profiles with data on the file system already.
		/// </summary>
		/// <value>Enumerable with the profile IDS existing on the file system.</value>
		public IEnumerable<int> ProfilesWithData
		{
			get { return dataExistsForID; }
		}

		/// <summary>
		/// Gets the profile selected last session.
		/// </summary>
		/// <value>The selected profile.</value>
		public int SelectedProfile
		{
			get { return selectedProfile; }
		}

		/// <summary>
		/// Sets the persistence ID.
		/// </summary>
		/// <param name="persistenceID">Persistence ID.</param>
		public void SetPersistenceID(string persistenceID)
		{
			this.persistenceID = persistenceID;
			UpdateDataDirectoryPath();
			FindProfileDataFileIDs();
			ReadSelectedProfile();
		}

		/// <summary>
		/// Reads the data for the given profile.
		/// </summary>
		/// <returns>The data of the profile from the file system.</returns>
		/// <param name="profileID">Profile id to read data for.</param>
		/// <remarks>This is used in the beginning of the session to load up the data from a previous session.</remarks>
		public byte[] ReadData(int profileID)
		{
			if (!Directory.Exists(dataDirectoryPath))
				return null;

			var dataPath = GetPathForProfile(profileID);
			if (!File.Exists(dataPath))
				return null;

			byte[] data = null;
			try
			{
				data = File.ReadAllBytes(dataPath);
			}
			catch(Exception)
			{
				/* squelch */
			}

			return data;
		}

		/// <summary>
		/// Writes the data for the given profile to the file system.
		/// </summary>
		/// <returns><c>true</c>, if data was written, <c>false</c> otherwise.</returns>
		/// <param name="profileID">Profile ID.</param>
		/// <param name="dataBytes">Data bytes.</param>
		public bool WriteData(int profileID, byte[] dataBytes)
		{
			var dataWritten = false;
			if (CreateDirectoryIfNotExisting(dataDirectoryPath)) 
			{
				var dataPath = GetPathForProfile(profileID);
				try
				{
					File.WriteAllBytes(dataPath, dataBytes);
					dataWritten = true;

					if (!dataExistsForID.Contains(profileID))
					{
						dataExistsForID.Add(profileID);
					}
				}
				catch(Exception)
				{
					/* squelch */
				}
			}
			return dataWritten;
		}

		/// <summary>
		/// Erases the data for the given profile.
		/// </summary>
		/// <param name="profileID">Profile ID.</param>
		public void EraseData(int profileID)
		{
			if (!Directory.Exists(dataDirectoryPath))
				return;
			
			var dataPath = GetPathForProfile(profileID);
			try 
			{
				if (File.Exists(dataPath))
				{	
					File.Delete(dataPath);
				}
			}
			catch (Exception)
			{
				/* squelch */
			}

			var photoPath = GetPhotoPathForProfile(profileID);
			try 
			{
				if (File.Exists(photoPath))
				{	
					File.Delete(photoPath);
				}
			}
			catch (Exception)
			{
				/* squelch */
			}
		}

		/// <summary>
		/// Checks if a photo exists for the given profile.
		/// </summary>
		/// <returns><c>true</c>If photo file exists for the profile, <c>false</c> if it doesn't exist.</returns>
		/// <param name="profileID">Profile ID.</param>
		public bool ProfileHasPhoto(int profileID)
		{
			if (!Directory.Exists(dataDirectoryPath))
				return false;

			var photoPath = GetPhotoPathForProfile (profileID);
			return File.Exists (photoPath);
		}

		/// <summary>
		/// Tries to get the profile photo path for the given profile.
		/// </summary>
		/// <returns><c>true</c> if profile has a photo file, <c>false</c> if it doesn't.</returns>
		/// <param name="profileID">profile id</param>
		/// <param name="photoPath">Photo path for the given profile.</param>
		public bool TryGetProfilePhotoPath(int profileID, out string photoPath)
		{
			photoPath = "";
			var profileHasPhoto = ProfileHasPhoto(profileID);
			if(profileHasPhoto)
			{
				photoPath = GetPhotoPathForProfile(profileID);
			}
			return profileHasPhoto;
		}

		/// <summary>
		/// Writes the photo for a profile.
		/// </summary>
		/// <returns><c>true</c>, if data was written, <c>false</c> if data wasn't written.</returns>
		/// <param name="profileID">Profile ID.</param>
		/// <param name="dataBytes">Photo bytes.</param>
		public bool WritePhoto (int profileID, byte[] dataBytes)
		{
			var dataWritten = false;
			if (CreateDirectoryIfNotExisting(dataDirectoryPath)) 
			{
				var photoPath = GetPhotoPathForProfile(profileID);
				try 
				{
					File.WriteAllBytes (photoPath, dataBytes);
					dataWritten = true;
				}
				catch(Exception)
				{
					/* squelch */
				}
			}
			return dataWritten;
		}

		/// <summary>
		/// Erases the photo for the given profile.
		/// </summary>
		/// <param name="profileID">Profile ID.</param>
		public void ErasePhoto(int profileID)
		{
			if (!Directory.Exists(dataDirectoryPath))
				return;
			
			var photoPath = GetPhotoPathForProfile(profileID);
			try 
			{
				if (File.Exists(photoPath))
				{	
					File.Delete(photoPath);
				}
			}
			catch (Exception)
			{
				/* squelch */
			}
		}

		/// <summary>
		/// Writes the profile ID of the currently selected profile.
		/// </summary>
		/// <param name="profileID">current profile id.</param>
		public bool WriteSelectedProfile(int profileID)
		{
			var success = false;
			if (CreateDirectoryIfNotExisting(dataDirectoryPath)) 
			{
				try
				{
					var profileText = String.Format("{0}", profileID);
					File.WriteAllText(selectionDataPath, profileText);
					success = true;

					selectedProfile = profileID;
				}
				catch(Exception)
				{
					/* squelch */
				}
			}
			return success;
		}

		/// <summary>
		/// Resets the selected profile in the file system.
		/// </summary>
		public bool ResetSelectedProfile()
		{
			var success = true;
			if(Directory.Exists(dataDirectoryPath) && File.Exists(selectionDataPath))
			{
				try
				{
					File.Delete(selectionDataPath);
					selectedProfile = -1;
				}
				catch (Exception)
				{
					success = false;
					/* squelch */
				}
			}
			return success;
		}

		/// <summary>
		/// Updates the data directory path.
		/// </summary>
		private void UpdateDataDirectoryPath()
		{
			var containingDataDirectory = Path.Combine (persistentDataPath, ProfileDataDirectory);
			var fullPersistencePath = Path.Combine (containingDataDirectory, persistenceID);
			fullPersistencePath = Path.GetFullPath (fullPersistencePath);
			selectionDataPath = Path.Combine (fullPersistencePath, SelectionDataFile);
			dataDirectoryPath = fullPersistencePath;
		}

		/// <summary>
		/// Creates a directory if it doesn't already exist.
		/// </summary>
		/// <returns><c>true</c>, if it was directory exists or was created, <c>false</c> no directory wasn't created.</returns>
		/// <param name="path">Path.</param>
		private bool CreateDirectoryIfNotExisting(string path)
		{
			var success = false;
			try
			{
				var directoryPath = path;
				if(!Directory.Exists(directoryPath))
				{
					var directoryInfo = Directory.CreateDirectory(directoryPath);
					success = directoryInfo != null && directoryInfo.Exists;
				}
				else
				{
					success = true;
				}
			}
			catch(Exception)
			{
				/* squelch */
			}
			return success;
		}

		/// <summary>
		/// Finds the profile data file IDs and updates the list of IDs where there is data.
		/// </summary>
		private void FindProfileDataFileIDs()
		{
			dataExistsForID.Clear();
			if (!Directory.Exists (dataDirectoryPath))
				return;
			
			var filePaths = Directory.GetFiles(dataDirectoryPath, "*.data", SearchOption.TopDirectoryOnly);
			var filesCount = filePaths != null ? filePaths.Length : 0;

			for(var i = 0; i < filesCount; i++)
			{
				// construct the profile ID from the file name with data
				var fileName = Path.GetFileNameWithoutExtension(filePaths[i]);
				var profileID = 0;
				if(int.TryParse(fileName, out profileID))
				{
					dataExistsForID.Add(profileID);
				}
			}
		}

		/// <summary>
		/// Reads the selected profile from disk.
		/// </summary>
		private void ReadSelectedProfile()
		{
			if (!Directory.Exists (dataDirectoryPath))
				return;
			
			selectedProfile = -1;
			try
			{
				if (File.Exists(selectionDataPath))
				{
					var profileText = File.ReadAllText(selectionDataPath);
					int.TryParse(profileText, out selectedProfile);
				}
			}
			catch(Exception)
			{
				/* squelch */
			}
		}

		/// <summary>
		/// Gets the path for given profile.
		/// </summary>
		/// <returns>The profile data file path for the given profile.</returns>
		/// <param name="profileID">Profile ID.</param>
		private string GetPathForProfile(int profileID)
		{
			var fileName = String.Format ("{0}.data", profileID);
			var profilePath = Path.Combine (dataDirectoryPath, fileName);
			return profilePath;
		}

		/// <summary>
		/// Gets the photo path for given profile.
		/// </summary>
		/// <returns>The photo path for the given profile.</returns>
		/// <param name="profileID">Profile ID.</param>
		private string GetPhotoPathForProfile(int profileID)
		{
			var fileName = String.Format ("{0}_{1}.data", profileID, ProfilePhotoFile);
			var profilePath = Path.Combine (dataDirectoryPath, fileName);
			return profilePath;
		}

		// profile contents directory
		const string ProfileDataDirectory = "profiles.persistent_data";
		// profile photo file name
		const string ProfilePhotoFile = "photo";
		const string SelectionDataFile = "selection.data";

		private string persistentDataPath = "";
		private string persistenceID = "default";
		private string dataDirectoryPath = "";
		private string selectionDataPath = "";
		private List<int> dataExistsForID = new List<int>();
		private int selectedProfile = -1;
	}
}
