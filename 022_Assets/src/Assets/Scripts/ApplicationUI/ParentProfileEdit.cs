/*
 * Drives the profile form used both to edit the selected profile and to create a new one, as
 * chosen by the ProfileType given to Initialize. The apply icon's sprite serves as the
 * unsaved-changes flag: every input handler sets saveIconSprites[1], Initialize and a successful
 * save restore saveIconSprites[0], and OnSaveProfileData and OnBack read it. Saving checks the
 * fields and passes them to the network layer as an edit or a create. Going back with pending
 * changes passes through the save popup, and backPress remembers that leaving was asked for.
 * Subscription text is refreshed by Initialize and by each account change event.
 */
using UnityEngine;
using UnityEngine.UI;

using Accounts;
using Localization;
using Profiles;
using static Profiles.ProfilesData;
using Screens;

namespace ApplicationUI
{
    public class ParentProfileEdit : MonoBehaviour
    {
        [SerializeField, Tooltip("Account Scene GameObject ")]
        private Account accountInstance;

        [SerializeField, Tooltip("Character change object.")]
        private GameObject characterChange;

        [SerializeField, Tooltip("Save profile popup object.")]
        private GameObject saveProfilePopup;

        [SerializeField, Tooltip("Data Reset Button object.")]
        private GameObject dataResetButton;

        /// <summary>
        /// Popup shown by OnShowDataReset and hidden by OnCloseDataReset and OnDataReset.
        /// </summary>
        [SerializeField, Tooltip("Data Reset Button object.")]
        private GameObject dataResetPopup;

        [SerializeField, Tooltip("Apply icon image.")]
        private Image applyIcon;

        /// <summary>
        /// Indexed by character index, so it must cover every index that the toggles and stored
        /// profiles can produce.
        /// </summary>
        [SerializeField, Tooltip("Main character sprites.")]
        private Sprite[] mainSprites;

        /// <summary>
        /// Two entries are used: 0 means no unsaved changes, and 1 means the form changed since the
        /// last Initialize or save.
        /// </summary>
        [SerializeField, Tooltip("Save icon sprites.")]
        private Sprite[] saveIconSprites;

        [SerializeField, Tooltip("Main character image.")]
        private Image mainCharacter;

        [SerializeField, Tooltip("Gender selection toggles.")]
        private ToggleSound[] genderToggles;

        [SerializeField, Tooltip("Character choice toggles.")]
        private ToggleSound[] characterChoiceToggles;

        [SerializeField, Tooltip("Name input field.")]
        private InputField nameText;

        [SerializeField, Tooltip("Year of birth input field.")]
        private InputField yearText;

        [SerializeField, Tooltip("Main title text.")]
        private Text mainTitleText;

        [SerializeField, Tooltip("Change profile button object.")]
        private GameObject changeProfileButton;

        [SerializeField, Tooltip("Name length text.")]
        private Text nameCountText;

        [SerializeField, Tooltip("Subscription text.")]
        private Text subscriptionText;

        /// <summary>
        /// Profile information.
        /// </summary>
        private ProfileData profileData = new ProfileData();

        /// <summary>
        /// 상태체크
        /// </summary>
        private bool backPress;

        /// <summary>
        /// Current profile type.
        /// </summary>
        private ProfileType currentProfileType;

        /// <summary>
        /// Decides what Initialize prepares and what OnSaveProfileData sends. ProfileEdit loads the
        /// stored profile and sends an edit; ProfileCrate clears the form and sends a create.
        /// </summary>
        public enum ProfileType
        {
            ProfileEdit,
            ProfileCrate
        }

        /// <summary>
        /// 프로파일 정보 클래스
        /// </summary>
        public class ProfileData
        {
            /// <summary>
            /// Index into mainSprites. The value 0 is the placeholder that OnSaveProfileData
            /// rejects as no character chosen.
            /// </summary>
            private int characterIndex;
            /// <summary>
            /// 캐릭터 인덱스.
            /// </summary>
            public int CharacterIndex
            {
                get { return characterIndex; }
                set { characterIndex = value; }
            }

            /// <summary>
            /// Index into genderToggles, set by OnGenderChoice when a toggle turns on.
            /// </summary>
            private int gender;
            /// <summary>
            /// 성별.
            /// </summary>
            public int Gender
            {
                get { return gender; }
                set { gender = value; }
            }

            private string name;
            /// <summary>
            /// 이름.
            /// </summary>
            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            /// <summary>
            /// Holds AgeYears copied from the stored profile. Saving reads yearText, not this
            /// value.
            /// </summary>
            private int year;
            /// <summary>
            /// 나이.
            /// </summary>
            public int Year
            {
                get { return year; }
                set { year = value; }
            }
        }

        /// <summary>
        /// AccountManager.
        /// </summary>
        private AccountManager accountManager;

        // Use this for initialization
        private void Start()
        {
            // Popups start hidden, however they were left in the scene.
            OnCloseCharacterChange();
            OnCloseSaveProfilePopup();
            OnCloseDataReset();
            // The manager is fetched once and kept, and OnDestroy uses the same reference to
            // unsubscribe.
            if (accountManager == null) accountManager = AccountManager.Instance();
            accountManager.Authentication.OnAccountChanged += Authentication_OnAccountChanged;
        }

        private void Authentication_OnAccountChanged(string email, bool offline)
        {
            UpdateSubscriptionInformation();
        }

        private void OnDestroy()
        {
            // Removes the handler added in Start, so account changes no longer call into this
            // component after it is destroyed.
            accountManager.Authentication.OnAccountChanged -= Authentication_OnAccountChanged;
        }

        /// <summary>
        /// Screen Initialize.
        /// </summary>
        /// <param name="profileType">Profile edit or Create.</param>
        public void Initialize(ProfileType profileType)
        {
            backPress = false;
            currentProfileType = profileType;
            // In both modes, every Initialize restores the selection from the persisted selected
            // profile ID.
            ProfilesManager profileManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);
            int profileID = profileManager.Persistence.SelectedProfile;
            profileManager.Selection.SelectProfile(profileID);
            if (profileType == ProfileType.ProfileEdit)
            {
                mainTitleText.text = Localization.Localization.LT("PROFILE_EDIT");
                changeProfileButton.SetActive(true);
                dataResetButton.SetActive(true);
                // With no selection the method stops here. The title and buttons are already set,
                // but the fields, subscription text and apply icon are not updated.
                if (profileManager.Selection.HasSelectedProfile == false)
                {
                    UnityEngine.Debug.LogErrorFormat("No selected profile.");
                    return;
                }
                int id = profileManager.Selection.SelectedProfile;
                Profiles.ProfilesData.ProfileData profileData = profileManager.Data.GetProfileData(id);
                if (profileData == null)
                {
                    UnityEngine.Debug.LogErrorFormat("No profile with ID: {0}", id);
                    // Falls back to the first listed profile, if any. The break limits the loop to
                    // one pass, and the new choice is also written to persistence.
                    foreach (int otherProfileId in profileManager.Listing.Profiles)
                    {
                        profileManager.Selection.SelectProfile(otherProfileId);
                        id = profileManager.Selection.SelectedProfile;
                        profileData = profileManager.Data.GetProfileData(id);
                        profileManager.Persistence.WriteSelectedProfile(otherProfileId);
                        break;
                    }
                }
                // 이전 버젼에 없는 프로파일을 가진 유저.
                if (profileData == null)
                {
                    // No stored profile exists at all, so the user is sent to the profile
                    // selection screen instead of an empty edit form.
                    ScreenManager.Global.SetActiveScreen("screen_ParentProfileSelect");
                    return;
                }

                this.profileData.Name = profileData.Name;
                this.profileData.Year = profileData.AgeYears;
                UnityEngine.Debug.Log("Gender : " + profileData.Gender);
                // The stored gender is used directly as a toggle index, so it must be a valid
                // index into genderToggles.
                this.genderToggles[profileData.Gender].isOn = true;
                // OnCharacterChoice stores the index and marks the form as changed. The reset at
                // the end of Initialize clears that mark again.
                OnCharacterChoice(profileData.CharacterIndex);
                mainCharacter.sprite = mainSprites[profileData.CharacterIndex];
                nameText.text = profileData.Name;
                yearText.text = profileData.AgeYears.ToString();
                UnityEngine.Debug.LogFormat("profile Data :{0} {1}"
                    , profileData.Name
                    , profileData.AgeYears);
            }
            else
            {
                mainTitleText.text = Localization.Localization.LT("PROFILE_CREATE");
                dataResetButton.SetActive(false);
                // Create mode starts from a blank form with character index 0, which must be
                // replaced before a save is accepted.
                OnProfileDataReset();
            }
            // Both modes end here. The change-profile button is hidden, and the apply icon returns
            // to the no-changes sprite, undoing marks set while the fields were filled.
            UpdateSubscriptionInformation();
            changeProfileButton.SetActive(false);
            applyIcon.sprite = saveIconSprites[0];
        }

        private void UpdateSubscriptionInformation()
        {
            // Without an account manager or account information, the text falls back to the
            // inactive message.
            if (accountManager != null && accountManager.Information != null)
            {
                SubscriptionInformation subscription = accountManager.Information.SubscriptionInformation;
                PurchasedCoursesInformation purchasedCourses = accountManager.Information.PurchasedCoursesInformation;
                // The purchased course count is passed as the format argument of the active
                // message; for example, 2 courses fills the localized string with 2.
                int subscribed = Account.PurchasedCourseCount(subscription, purchasedCourses);
                if (subscribed > 0)
                {
                    subscriptionText.text = string.Format(Localization.Localization.LT("SUBSCRIPTION_ACTIVE"), subscribed);
                }
                else
                {
                    subscriptionText.text = Localization.Localization.LT("SUBSCRIPTION_INACTIVE");
                }
            }
            else
            {
                subscriptionText.text = Localization.Localization.LT("SUBSCRIPTION_INACTIVE");
            }
        }

        #region 캐릭터 변경 ui
        /// <summary>
        /// Show character change.
        /// </summary>
        public void OnShowChracterChange()
        {
            characterChange.SetActive(true);
        }

        /// <summary>
        /// 캐릭터 변경 Close.
        /// </summary>
        public void OnCloseCharacterChange()
        {
            characterChange.SetActive(false);
        }
        #endregion

        #region 프로파일 변경 세이브 ui
        /// <summary>
        /// 프로파일 변경 ui 오픈
        /// </summary>
        public void OnShowSaveProfilePopup()
        {
            // Saving needs signed-in account information. Without it, only a notice is shown and
            // the popup stays closed.
            if (accountManager.Information.AccountInformation == null)
            {
                CommonUI.Instance.Notice(Localization.Localization.LT("NOT_PROFILE_CREATE"));
                return;
            }
            saveProfilePopup.SetActive(true);
        }

        /// <summary>
        /// 프로파일 편집 창으로 나가질때 오픈
        /// </summary>
        public void OnCloseMoveSaveProfilePopup()
        {
            saveProfilePopup.SetActive(false);
            // backPress is set by OnBack, so closing the popup after a back request also leaves
            // the screen. Otherwise the user stays on the form.
            if (backPress == true)
            {
                ScreenBack();
                backPress = false;
            }
        }

        /// <summary>
        /// 프로파일 변경 ui 클로즈
        /// </summary>
        public void OnCloseSaveProfilePopup()
        {
            saveProfilePopup.SetActive(false);
        }

        /// <summary>
        /// 프로파일 데이터 변경.
        /// </summary>
        public void OnProfileDataReset()
        {
            // Clears every character toggle, then resets the sprite, gender and inputs. Because
            // character index 0 and the no-changes icon are restored, a fresh form fails the save
            // checks until the user edits it and picks a character.
            for (int i = 0, count = characterChoiceToggles.Length; i < count; ++i)
            {
                characterChoiceToggles[i].isOn = false;
            }
            profileData.CharacterIndex = 0;
            mainCharacter.sprite = mainSprites[profileData.CharacterIndex];
            applyIcon.sprite = saveIconSprites[0];
            genderToggles[0].isOn = true;
            genderToggles[1].isOn = false;
            nameText.text = string.Empty;
            yearText.text = string.Empty;
        }

        /// <summary>
        /// 프로파일 변경 세이브.
        /// </summary>
        public void OnSaveProfileData()
        {
            // The popup is closed first, so it does not stay open when a check below fails.
            OnCloseSaveProfilePopup();

            // Checks run in this order, each stopping with a notice on failure: changes pending,
            // name filled, year filled, character other than 0.
            if (this.applyIcon.sprite != saveIconSprites[1])
            {
                CommonUI.Instance.Notice(Localization.Localization.LT("PROFILE_NO_EDIT"));
                return;
            }
            if (string.IsNullOrEmpty(nameText.text))
            {
                CommonUI.Instance.Notice(Localization.Localization.LT("NAME_EMPTY"));
                return;
            }
            if (string.IsNullOrEmpty(yearText.text))
            {
                CommonUI.Instance.Notice(Localization.Localization.LT("AGE_EMPTY"));
                return;
            }
            if (profileData.CharacterIndex == 0)
            {
                CommonUI.Instance.Notice(Localization.Localization.LT("CHARACTER_CHOICE_EMPTY"));
                return;
            }
            if (currentProfileType == ProfileType.ProfileEdit)
            {
                // Name and year are sent as the raw input text, while character and gender come
                // from profileData.
                CommonUI.Instance.Network.ProfileEdit(yearText.text, nameText.text, profileData.CharacterIndex, profileData.Gender);
            }
            else
            {
                CommonUI.Instance.Network.ProfileCreate(yearText.text, nameText.text, profileData.CharacterIndex, profileData.Gender);
            }
            // After the request is handed off, the form is marked clean and the grade card screen
            // is shown.
            applyIcon.sprite = saveIconSprites[0];
            ScreenManager.Global.SetActiveScreen("screen_ParentsGradeCard");
        }

        /// <summary>
        /// 캐릭터 선택.
        /// </summary>
        /// <param name="index">캐릭터 인덱스</param>
        public void OnCharacterChoice(int index)
        {
            // index must lie within mainSprites. An out-of-range value throws after CharacterIndex
            // is stored but before the form is marked as changed.
            profileData.CharacterIndex = index;
            mainCharacter.sprite = mainSprites[profileData.CharacterIndex];
            applyIcon.sprite = saveIconSprites[1];
        }

        /// <summary>
        /// 성별 선택.
        /// </summary>
        /// <param name="index">성별 인덱스</param>
        public void OnGenderChoice(int index)
        {
            var gender = genderToggles[index];
            // Only a toggle turning on changes the recorded gender and switches the others off;
            // for example, choosing 1 sets Gender to 1 and clears toggle 0. A toggle turning off
            // still marks the form as changed.
            if (gender.isOn == true)
            {
                profileData.Gender = index;
                for (int i = 0; i < genderToggles.Length; ++i)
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
        #endregion
        /// <summary>
        /// Profile select initialize.
        /// </summary>
        public void OnProfileSelectInitialize()
        {
        }
        /// <summary>
        /// 프로파일 편집 UI에서 NAME 글자숫자를 체크해줌.
        /// </summary>
        public void OnNameValueChange()
        {
            // Shows the current length against 20, for example "(7/20)" for a seven-letter name.
            // The 20 is display text only; nothing here limits the length.
            nameCountText.text = string.Format("({0}/20)", nameText.text.Length);
            applyIcon.sprite = saveIconSprites[1];
        }

        /// <summary>
        /// 프로파일 편집 UI에서 BIRTHDAY 값 변경.
        /// </summary>
        public void OnAgeValueChange()
        {
            applyIcon.sprite = saveIconSprites[1];
        }

        /// <summary>
        /// 입력 필드 비우기.
        /// </summary>
        /// <param name="text">입력 필드.</param>
        public void OnStringEmpty(InputField text)
        {
            text.text = string.Empty;
        }

        /// <summary>
        /// 어카운트 화면으로 이동.
        /// </summary>
        public void OnAccountInitialize()
        {
            // Network and backend access must both be reported available before the account screen
            // is prepared and opened.
            if (!AppSystem.AppStateVariables.NetworkAccessAvailable || !AppSystem.AppStateVariables.BackendAccessAvailable)
            {
                CommonUI.Instance.Notice(Localization.Localization.LT("DNS_FAILURE"));
                return;
            }
            accountInstance.Initialize();
            ScreenNavigationHelper.Instance.ButtonMoveSoundPlay("screen_Account");
        }

        /// <summary>
        /// Clears stored progression for the selected profile of the signed-in account. The popup
        /// close and the finish notice happen even when there is no manager or account information
        /// and nothing was cleared.
        /// </summary>
        public void OnDataReset()
        {
            if (accountManager != null)
            {
                if (accountManager.Information.AccountInformation != null)
                {
                    ProfilesManager profileManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);
                    long accountID = accountManager.Information.AccountInformation.ID;
                    LibraryProgression.ProfileProgression profileProgression = LibraryProgression.ProgressionManager.GetProfileProgression(accountID, profileManager.Persistence.SelectedProfile);
                    profileProgression.ClearProgression(true);
                }
            }
            OnCloseDataReset();
            CommonUI.Instance.Notice(Localization.Localization.LT("PROGRESS_DATA_RESET_FINISH"));
        }
        public void OnShowDataReset()
        {
            dataResetPopup.SetActive(true);
        }

        public void OnCloseDataReset()
        {
            dataResetPopup.SetActive(false);
        }

        public void OnBack()
        {
            // Pending changes lead to the save popup with backPress set, so closing it afterwards
            // also goes back. With no account information, the screen goes back at once, and
            // OnShowSaveProfilePopup then only shows its notice.
            if (this.applyIcon.sprite == saveIconSprites[1])
            {
                if (accountManager.Information.AccountInformation == null)
                {
                    ScreenBack();
                }
                backPress = true;
                OnShowSaveProfilePopup();
            }
            else
            {
                ScreenBack();
            }
        }
        #region 화면이동

        /// <summary>
        /// 스크린이동
        /// </summary>
        /// <param name="screenID">스크린 ID</param>
        public void ScreenMove(string screenID)
        {
            // Both navigation methods pass the request to the shared screen navigation held by
            // CommonUI.
            CommonUI.Instance.screenNavigation.ScreenMove(screenID);
        }

        /// <summary>
        /// 이전Screen으로 이동
        /// </summary>
        public void ScreenBack()
        {
            CommonUI.Instance.screenNavigation.ScreenBack();
        }
        #endregion

    }
}
