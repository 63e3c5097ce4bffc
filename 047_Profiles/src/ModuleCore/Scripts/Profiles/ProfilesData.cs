using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace Profiles
{
	/// <summary>
	/// Core class holding the data for the profiles system.
	/// The 'source of truth' for all data.
	/// </summary>
	public class ProfilesData
	{
		/// <summary>
		/// Event for whenever the data changes for any profile.
		/// </summary>
		public event ProfileDataChangedCallback OnProfileDataChanged;

		/// <summary>
		/// Gets the profile data for the given profile id.
		/// </summary>
		/// <returns>Profile data needed.</returns>
		/// <param name="profileID">Profile id for which we want the data.</param>
		public ProfileData GetProfileData(int profileID)
		{
			ProfileData profile = null;
			profileData.TryGetValue(profileID, out profile);

			return profile;
		}

		/// <summary>
		/// Sets the profile's name.
		/// </summary>
		/// <param name="profileID">Profile for which we change the name.</param>
		/// <param name="name">The new name.</param>
		public void SetProfileName(int profileID, string name)
		{
			var profile = GetOrCreateProfileData(profileID);
			if (!String.Equals(profile.Name, name))
			{
				profile.Name = name;
				InvokeOnChanged(profile);
			}
		}

		/// <summary>
		/// Sets the profile picture.
		/// </summary>
		/// <param name="profileID">Profile for which we change the picture.</param>
		/// <param name="photo">The new picture.</param>
		public void SetProfilePicture(int profileID, string photo)
		{
			var profile = GetOrCreateProfileData(profileID);
			if (!String.Equals(profile.Picture, photo))
			{
				profile.Picture = photo;
				InvokeOnChanged(profile);
			}
		}

		/// <summary>
		/// Sets the profile age.
		/// </summary>
		/// <param name="profileID">Profile for which to change the age.</param>
		/// <param name="ageYears">The new age.</param>
		public void SetAgeYears(int profileID, int ageYears)
		{
			var profile = GetOrCreateProfileData(profileID);
			if (profile.AgeYears != ageYears)
			{
				profile.AgeYears = ageYears;
				InvokeOnChanged(profile);
			}
		}

		/// <summary>
		/// Sets the profile gender.
		/// </summary>
		/// <param name="profileID">Profile for which to change the gender.</param>
		/// <param name="gender">The new gender.</param>
		public void SetGender(int profileID, int gender)
		{
			var profile = GetOrCreateProfileData(profileID);
			if (profile.Gender != gender)
			{
				profile.Gender = gender;
				InvokeOnChanged(profile);
			}
		}

		/// <summary>
		/// Sets the profile character index.
		/// </summary>
		/// <param name="profileID">Profile for which to change the character index.</param>
		/// <param name="characterIndex">The new character index.</param>
		public void SetCharacterIndex(int profileID, int characterIndex)
		{
			var profile = GetOrCreateProfileData(profileID);
			if (profile.CharacterIndex != characterIndex)
			{
				profile.CharacterIndex = characterIndex;
				InvokeOnChanged(profile);
			}
		}

		/// <summary>
		/// Sets the profile selected course.
		/// </summary>
		/// <param name="profileID">Profile id for which we select the course.</param>
		/// <param name="selectedCourse">The new selected course for the profile.</param>
		public void SetSelectedCourse(int profileID, string selectedCourse)
		{
			var profile = GetOrCreateProfileData(profileID);
			if (!String.Equals(profile.SelectedCourse, selectedCourse))
			{
				profile.SelectedCourse = selectedCourse;
				InvokeOnChanged(profile);
			}
		}

		/// <summary>
		/// Sets the profile selected subject.
		/// </summary>
		/// <param name="profileID">Profile id for which we select the subject.</param>
		/// <param name="selectedSubject">The subject select it for the profile.</param>
		public void SetSelectedSubject(int profileID, string selectedSubject)
		{
			var profile = GetOrCreateProfileData(profileID);
			if (!String.Equals(profile.SelectedSubject, selectedSubject))
			{
				profile.SelectedSubject = selectedSubject;
				InvokeOnChanged(profile);
			}
		}

		public void ClearProfileData(int profileID)
		{
			profileData.Remove(profileID);
		}

		private ProfileData GetOrCreateProfileData(int profileID)
		{
			ProfileData profile = null;
			if (!profileData.TryGetValue(profileID, out profile))
			{
				profile = new ProfileData(profileID);
				profileData[profileID] = profile;
			}
			return profile;
		}

		private void InvokeOnChanged(ProfileData profileData)
		{
			var dataChanged = OnProfileDataChanged;
			if (dataChanged != null)
			{
				OnProfileDataChanged(profileData);
			}
		}

		private Dictionary<int, ProfileData> profileData = new Dictionary<int, ProfileData>();

		/// <summary>
		/// Class to hold the data for one single profile.
		/// </summary>
		[Serializable]
		public class ProfileData
		{
			public ProfileData(int id)
			{
				this.id = id;
				this.name = null;
				this.picture = null;
				this.ageYears = 0;
				this.gender = 0;
				this.characterIndex = 0;
				this.selectedCourse = null;
				this.selectedSubject = null;
			}

			/// <summary>
			/// Profile id.
			/// </summary>
			/// <value>The ID.</value>
			public int ID
			{
				get { return id; }
			}

			/// <summary>
			/// Profile name.
			/// </summary>
			/// <value>Profile name.</value>
			public string Name
			{
				get { return name; }
				internal set { name = value; }
			}

			/// <summary>
			/// Profile picture.
			/// </summary>
			/// <value>Profile picture (path probably).</value>
			public string Picture
			{
				get { return picture; }
				internal set { picture = value; }
			}

			/// <summary>
			/// Profile age.
			/// </summary>
			/// <value>The age in years.</value>
			public int AgeYears
			{
				get { return ageYears; }
				internal set { ageYears = value; }
			}

			/// <summary>
			/// Profile gender.
			/// </summary>
			/// <value>The gender.</value>
			public int Gender
			{
				get { return gender; }
				internal set { gender = value; }
			}

			/// <summary>
			/// Profile character index.
			/// </summary>
			/// <value>The character index.</value>
			public int CharacterIndex
			{
				get { return characterIndex; }
				internal set { characterIndex = value; }
			}

			/// <summary>
			/// Profile selected course.
			/// </summary>
			/// <value>The selected course.</value>
			public string SelectedCourse
			{
				get { return selectedCourse; }
				internal set { selectedCourse = value; }
			}

			/// <summary>
			/// Profile selected subject.
			/// </summary>
			/// <value>The selected subject.</value>
			public string SelectedSubject
			{
				get { return selectedSubject; }
				internal set { selectedSubject = value; }
			}

			/// <summary>
			/// Serializes the profile to a byte buffer.
			/// </summary>
			/// <returns>The bytes representing the serialized profile.</returns>
			public byte[] ToBytes()
			{
				byte[] dataBytes = null;
				var binaryFormatter = new BinaryFormatter();
				using (var memoryStream = new MemoryStream())
				{
					binaryFormatter.Serialize(memoryStream, this);
					dataBytes = memoryStream.ToArray();
				}
				return dataBytes;
			}

			/// <summary>
			/// Deserializes the profile form the given bytes.
			/// </summary>
			/// <returns>The profile data from the given bytes. Returns null if the bytes can't be converted to profile data.</returns>
			public static ProfileData FromBytes(byte[] bytes)
			{
				ProfileData profileData = null;
				try
				{
					var binaryFormatter = new BinaryFormatter();
					binaryFormatter.Binder = new ProfileDataBinder();
					using (var memoryStream = new MemoryStream(bytes))
					{
						profileData = (ProfileData)binaryFormatter.Deserialize(memoryStream);
					}
				}
				catch (Exception)
				{
				}
				return profileData;
			}

			/// <summary>
			/// Only lets the profile data type be read back from serialized bytes.
			/// </summary>
			private sealed class ProfileDataBinder : SerializationBinder
			{
				public override Type BindToType(string assemblyName, string typeName)
				{
					if (typeName == typeof(ProfileData).FullName)
					{
						return typeof(ProfileData);
					}
					throw new SerializationException("Unexpected type in profile data.");
				}
			}

			// Data members
			int id;
			string name;
			string picture;
			int ageYears;
			int gender;
			int characterIndex;
			string selectedCourse;
			string selectedSubject;
		}

		/// <summary>
		/// Callback type for when the profile data changes.
		/// </summary>
		public delegate void ProfileDataChangedCallback(ProfileData profileData);
	}
}
