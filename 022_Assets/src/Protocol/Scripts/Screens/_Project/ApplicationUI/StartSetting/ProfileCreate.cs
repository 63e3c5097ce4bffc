using UnityEngine;
using UnityEngine.UI;

namespace ApplicationUI
{
    /// <summary>
    /// Script for profile settings.
    /// </summary>
	public class ProfileCreate : MonoBehaviour
    {
		// -=-=-=-=-=-=-=-=-=-=-=-= Fields -=-=-=-=-=-=-=-=-=-=-=-=
		private ProfileData profileData = new ProfileData();

		public class ProfileData
		{
			private int characterIndex;
			public int CharacterIndex
			{
				get { return characterIndex; }
				set { characterIndex = value; }
			}

			private int gender;
			public int Gender
			{
				get { return gender; }
				set { gender = value; }
			}

			private string name;
			public string Name
			{
				get { return name; }
				set { name = value; }
			}

			private int year;
			public int Year
			{
				get { return year; }
				set { year = value; }
			}
		}

		/// <summary>
		/// Character picture sprites.
		/// </summary>
		[SerializeField]
		[Tooltip("Character picture sprites.")]
		private Sprite[] mainSprites = null;

		/// <summary>
		/// save icon sprites.
		/// </summary>
		[SerializeField]
		[Tooltip("save icon sprites.")]
		private Sprite[] saveIconSprites = null;

		/// <summary>
		/// Character picture image.
		/// </summary>
		[SerializeField]
		[Tooltip("Character picture image.")]
		private Image mainCharacter = null;

		/// <summary>
		/// Gender selection toggles.
		/// </summary>
		[SerializeField]
		[Tooltip("Gender selection toggles.")]
		private Toggle[] genderToggles = null;

		/// <summary>
		/// Name input fields.
		/// </summary>
		[SerializeField]
		[Tooltip("Name input fields.")]
		private InputField nameText = null;

		/// <summary>
		/// Year of birth input field.
		/// </summary>
		[SerializeField]
		[Tooltip("Year of birth input field.")]
		private InputField yearText = null;

		/// <summary>
		/// Name length text.
		/// </summary>
		[SerializeField]
		[Tooltip("Name length text.")]
		private Text nameCountText = null;

		/// <summary>
		/// Apply icon image.
		/// </summary>
		[SerializeField]
		[Tooltip("Apply icon image.")]
		private Image applyIcon = null;

		/// <summary>
		/// Character picture change object.
		/// </summary>
		[SerializeField]
		[Tooltip("Character picture change object.")]
		private GameObject characterChange = null;

		/// <summary>
		/// Save profile popup object.
		/// </summary>
		[SerializeField]
		[Tooltip("Save profile popup object.")]
		private GameObject saveProfilePopup = null;

		// -=-=-=-=-=-=-=-=-=-=-=-= Unity Methods -=-=-=-=-=-=-=-=-=-=-=-=    

		private void OnEnable()
		{
			OnCloseCharacterChange();
			OnCloseSaveProfilePopup();
			Initialize();
		}

		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public void Initialize()
		{
            Profiles.ProfilesManager profileManager = Profiles.ProfilesManager.GetProfileManager(Application.persistentDataPath);
                
			int selectProfileIndex = profileManager.Persistence.SelectedProfile;
			profileManager.Selection.SelectProfile(selectProfileIndex);
			OnProfileDataReset();
		}

		/// <summary>
		/// When the button clicked by this method profileData values are reset.
		/// </summary>
		public void OnProfileDataReset()
		{
			profileData.CharacterIndex = 0;

			mainCharacter.sprite = mainSprites[profileData.CharacterIndex];
			applyIcon.sprite = saveIconSprites[0];
			genderToggles[0].isOn = true;
			genderToggles[1].isOn = false;
			nameText.text = string.Empty;
			yearText.text = string.Empty;
		}

		/// <summary>
		/// When the button clicked by this method values to be stored are written.
		/// </summary>
		public void OnSaveProfileData()
		{
			if (applyIcon.sprite != saveIconSprites[1])
            {
				return;
			}

            Profiles.ProfilesManager profile = Profiles.ProfilesManager.GetProfileManager(Application.persistentDataPath);
		   
			if (string.IsNullOrEmpty(nameText.text) == true)
			{
				CommonUI.Instance.Notice(Localization.Localization.LT("NAME_EMPTY"));
				return;
			}

			if (string.IsNullOrEmpty(yearText.text) == true)
			{
				CommonUI.Instance.Notice(Localization.Localization.LT("AGE_EMPTY"));
				return;
			}
			
			if (profileData.CharacterIndex == 0)
			{
				CommonUI.Instance.Notice(Localization.Localization.LT("CHARACTER_CHOICE_EMPTY"));
				return;
			}

			int index = profile.Listing.AddProfile();
			profile.Data.SetAgeYears(index, int.Parse(yearText.text));
			profile.Data.SetProfileName(index, nameText.text);
			profile.Data.SetCharacterIndex(index, profileData.CharacterIndex);
			profile.Data.SetGender(index, profileData.Gender);

            Profiles.ProfilesData.ProfileData data = profile.Data.GetProfileData(index);
			profile.Persistence.WriteData(index, data.ToBytes());

			profile.Selection.SelectProfile(index);
			profile.Persistence.WriteSelectedProfile(index);

			applyIcon.sprite = saveIconSprites[0];

            ScreenMove( "screen_HomeMenu" );
		}

		/// <summary>
		/// Selects a character.
		/// </summary>
		/// <param name="index">Index.</param>
		public void OnCharacterChoice(int index)
		{
			Debug.Log("CharacterIndex : " + index);
			profileData.CharacterIndex = index;
			mainCharacter.sprite = mainSprites[profileData.CharacterIndex];
			applyIcon.sprite = saveIconSprites[1];
		}

		/// <summary>
		/// Selects a gender.
		/// </summary>
		/// <param name="index">Index.</param>
		public void OnGenderChoice(int index)
		{
			Toggle selectGender = genderToggles[index];
			if (selectGender.isOn)
			{
				profileData.Gender = index;
				for (int i = 0; i < genderToggles.Length; i++)
				{
					if (i == index)
					{
						continue;
					}
					
					genderToggles[i].isOn = false;
				}
			}
			
			applyIcon.sprite = saveIconSprites[1];
		}

		/// <summary>
		/// Show the character picture change object.
		/// </summary>
		public void OnShowChracterChange()
		{
			characterChange.SetActive(true);
		}

		/// <summary>
		/// Close the character picture change object.
		/// </summary>
		public void OnCloseCharacterChange()
		{
			characterChange.SetActive(false);
		}

		/// <summary>
		/// When the name field value is changed to which is entered the value stored in the profileData.
		/// </summary>
		public void OnNameValueChange()
		{
			nameCountText.text = string.Format("({0}/20)", nameText.text.Length);
			applyIcon.sprite = saveIconSprites[1];
		}

        /// <summary>
        /// When the age field value is changed to which is entered the value stored in the profileData.
        /// </summary>
        public void OnAgeValueChange()
		{
			applyIcon.sprite = saveIconSprites[1];
		}
		
        /// <summary>
        /// Show the save profile popup object.
        /// </summary>
		public void OnShowSaveProfilePopup()
		{
			saveProfilePopup.SetActive(true);
		}

		/// <summary>
		/// Close the save profile popup object.
		/// </summary>
		public void OnCloseSaveProfilePopup()
		{
			saveProfilePopup.SetActive(false);
		}

		/// <summary>
		/// Strings the empty.
		/// </summary>
		/// <param name="text">Text.</param>
		public void OnStringEmpty(InputField text)
		{
			text.text = string.Empty;
		}

        /// <summary>
        /// Moves the screen.
        /// </summary>
        /// <param name="screenID">Screen I.</param>
        public void ScreenMove(string screenID)
        {
            CommonUI.Instance.screenNavigation.ScreenMove(screenID);
        }

        /// <summary>
        /// Backs the screen.
        /// </summary>
        public void ScreenBack()
        {
            CommonUI.Instance.screenNavigation.ScreenBack();
        }
	}
}
