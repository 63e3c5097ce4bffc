/*
 * Builds the profile selection screen: one slot per stored profile, padded with empty placeholders
 * up to at least four. The slots are rebuilt from ProfilesManager each time the object is enabled.
 * A slot click either selects and persists that profile and opens the grade card screen, or, in
 * Delete mode, toggles a deletion mark on it. Delete mode is entered through
 * CurrentProfileSelectType from ParentProfileButton's long press. The delete popup then checks the
 * marks, refuses guest profiles and the removal of every profile, and sends the marked IDs to the
 * network layer. Creation hands off to ParentProfileEdit in create mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Accounts;
using Localization;
using Profiles;
using static Profiles.ProfilesData;
using Screens;

namespace ApplicationUI
{
    public class ParentProfileSelect : MonoBehaviour
    {
        /// <summary>
        /// Per-slot references into one instantiated prefab copy. Placeholder slots set only
        /// mainObject, onObject and offObject, leaving profileData null. delete records whether the
        /// slot is marked in Delete mode.
        /// </summary>
        public class SelectProfile
        {
            public GameObject mainObject;
            public Text nameText;
            public Image genderImage;
            public Button characterChoice;
            public Image mainImage;
            public GameObject deleteSelect;
            public GameObject selectImage;
            public GameObject onObject;
            public GameObject offObject;
            /// <summary>
            /// Position of the slot in the list, not the profile ID.
            /// </summary>
            public int index;
            public ProfileData profileData;
            public bool delete;
        }

        /// <summary>
        /// None is normal selection. Delete makes slot clicks toggle deletion marks instead of
        /// selecting.
        /// </summary>
        public enum ProfileSelectType
        {
            None = 0,
            Add,
            Delete,
        }
        [SerializeField, Tooltip("Profile edit UI.")]
        private ParentProfileEdit parentProfileEditInstance;

        [SerializeField, Tooltip("Profile selection prefab.")]
        private GameObject pfProfileSelectItem;

        [SerializeField, Tooltip("Delete popup object.")]
        private GameObject deletePopup;

        [SerializeField, Tooltip("Selection parent object.")]
        private GameObject selectItemParent;

        /// <summary>
        /// Entry 0 is shown for Gender 0, and entry 1 for any other value.
        /// </summary>
        [SerializeField, Tooltip("Gender icon sprites.")]
        private Sprite[] genderIcons;

        /// <summary>
        /// Indexed by each profile's CharacterIndex.
        /// </summary>
        [SerializeField, Tooltip("Character picture sprites.")]
        private Sprite[] mainSprites;

        [SerializeField, Tooltip("Subscription text.")]
        private Text subscriptionText;

        /// <summary>
        /// 자신의 프로필 리스트 - 자신의 프로필의 최대 인원은 4명.
        /// </summary>
        private List<SelectProfile> selectProfile = new List<SelectProfile>();

        /// <summary>
        /// 선택한 인덱스
        /// </summary>
        private int selectIndex;

        /// <summary>
        /// 프로필 제거 타입
        /// </summary>
        private ProfileSelectType currentProfileSelectType;

        /// <summary>
        /// 현재 프로필 제거 타입
        /// </summary>
        public ProfileSelectType CurrentProfileSelectType
        {
            get { return currentProfileSelectType; }
            set { currentProfileSelectType = value; }
        }


        /// <summary>
        /// AccountManager.
        /// </summary>
        private AccountManager accountManager;

        // Use this for initialization
        private void Start()
        {
            // Initialize may already have fetched the manager, because OnEnable runs before Start
            // when the object starts active.
            if (accountManager == null) accountManager = AccountManager.Instance();
            accountManager.Authentication.OnAccountChanged += Authentication_OnAccountChanged;
        }

        private void Authentication_OnAccountChanged(string email, bool offline)
        {
            UpdateSubscriptionInformation();
        }

        private void OnDestroy()
        {
            // accountManager stays null if neither Start nor Initialize ever ran.
            if (accountManager != null)
            {
                accountManager.Authentication.OnAccountChanged -= Authentication_OnAccountChanged;
            }
        }

        private void OnEnable()
        {
            // Rebuilds the slots each time the screen becomes active, so changes made elsewhere
            // appear.
            Initialize();
        }
        /// <summary>
        /// Initialize.
        /// </summary>
        public void Initialize()
        {
            if (accountManager == null) accountManager = AccountManager.Instance();
            // Destroys the slot objects of the previous build before the list is cleared, so slots
            // are not duplicated under the parent.
            for (int i = 0; i < selectProfile.Count; ++i)
            {
                if (selectProfile[i].mainObject != transform)
                {
                    Destroy(selectProfile[i].mainObject);
                }
            }
            OnCloseDeletePopup();
            selectProfile.Clear();
            // Any earlier Delete mode is dropped, and its marks go with the rebuilt list.
            this.currentProfileSelectType = ProfileSelectType.None;
            ProfilesManager profileManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);
            IEnumerable<int> profiles = profileManager.Listing.Profiles;
            // selectIndex holds the selected profile ID, which is compared below with each listed
            // ID to show the selection image.
            selectIndex = profileManager.Selection.SelectedProfile;
            int c = 0;
            // c counts the slots built so far and is the list position of the current slot.
            foreach (int id in profiles)
            {
                ProfileData profileData = profileManager.Data.GetProfileData(id);
                SelectProfile temp = new SelectProfile();
                temp.profileData = profileData;
                temp.index = c;
                temp.mainObject = Instantiate(pfProfileSelectItem);
                temp.nameText = temp.mainObject.transform.Find("On/ItemBG/GenderIcon/Name").GetComponent<Text>();
                temp.genderImage = temp.mainObject.transform.Find("On/ItemBG/GenderIcon").GetComponent<Image>();
                temp.characterChoice = temp.mainObject.transform.Find("On").GetComponent<Button>();
                temp.mainImage = temp.mainObject.transform.Find("On/ItemBG/MainIcon").GetComponent<Image>();
                temp.deleteSelect = temp.mainObject.transform.Find("On/ItemBG/MainIcon/DeleteIcon").gameObject;
                temp.selectImage = temp.mainObject.transform.Find("On/ItemBG/SelectImage").gameObject;
                temp.onObject = temp.mainObject.transform.Find("On").gameObject;
                temp.offObject = temp.mainObject.transform.Find("Off").gameObject;
                selectProfile.Add(temp);
                selectProfile[c].nameText.text = profileData.Name;
                selectProfile[c].genderImage.sprite = profileData.Gender == 0 ? genderIcons[0] : genderIcons[1];
                // profileData is declared inside the loop, so each listener captures its own
                // profile and passes that profile's ID.
                selectProfile[c].characterChoice.onClick.AddListener(() => OnCharacterChoice(profileData.ID));
                selectProfile[c].mainImage.sprite = mainSprites[profileData.CharacterIndex];
                selectProfile[c].deleteSelect.SetActive(false);
                selectProfile[c].onObject.SetActive(true);
                selectProfile[c].offObject.SetActive(false);
                // Resetting localScale after reparenting keeps the instantiated prefab at its
                // normal size under the layout parent.
                selectProfile[c].mainObject.transform.SetParent(selectItemParent.transform);
                selectProfile[c].mainObject.transform.localScale = Vector3.one;

                if (selectIndex == id)
                {
                    selectProfile[c].selectImage.SetActive(true);
                }
                else
                {
                    selectProfile[c].selectImage.SetActive(false);
                }
                ++c;
            }
            // Pads with placeholders that show only the Off state, up to four slots. For example,
            // two profiles get two placeholders, and five profiles get none.
            for (; c < 4; ++c)
            {
                SelectProfile temp = new SelectProfile();
                temp.mainObject = Instantiate(pfProfileSelectItem);
                temp.onObject = temp.mainObject.transform.Find("On").gameObject;
                temp.offObject = temp.mainObject.transform.Find("Off").gameObject;
                selectProfile.Add(temp);
                selectProfile[c].mainObject.transform.SetParent(selectItemParent.transform);
                selectProfile[c].mainObject.transform.localScale = Vector3.one;
                selectProfile[c].onObject.SetActive(false);
                selectProfile[c].offObject.SetActive(true);
            }
            UpdateSubscriptionInformation();
        }

        private void UpdateSubscriptionInformation()
        {
            // Without account information, the inactive message is shown. Otherwise the purchased
            // course count fills the active message.
            if (accountManager.Information != null)
            {
                if (accountManager.Information.AccountInformation != null)
                {
                    SubscriptionInformation subscription = accountManager.Information.SubscriptionInformation;
                    PurchasedCoursesInformation purchasedCourses = accountManager.Information.PurchasedCoursesInformation;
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
            else
            {
                subscriptionText.text = Localization.Localization.LT("SUBSCRIPTION_INACTIVE");
            }
        }

        /// <summary>
        /// 프로파일 생성.
        /// </summary>
        public void OnProfileCrate()
        {
            // Creating needs signed-in account information; otherwise only a notice is shown.
            if (accountManager.Information.AccountInformation == null)
            {
                CommonUI.Instance.Notice(Localization.Localization.LT("NOT_PROFILE_CREATE"));
                return;
            }
            ScreenNavigationHelper.Instance.ButtonMoveSoundPlay("screen_ParentProfileEdit");

            // The edit screen is opened, then prepared in create mode, which clears its form.
            parentProfileEditInstance.Initialize(ParentProfileEdit.ProfileType.ProfileCrate);
        }

        public void OnCharacterChoice(int profileID)
        {
            UnityEngine.Debug.LogFormat("OnCharacterChoice = {0}", profileID);
            // In Delete mode, the click flips the mark and delete icon on the first slot whose
            // profile ID matches, then stops.
            if (this.currentProfileSelectType == ProfileSelectType.Delete)
            {
                int count = selectProfile.Count;
                for (int i = 0; i < count; ++i)
                {
                    if (selectProfile[i].profileData.ID == profileID)
                    {
                        if (selectProfile[i].delete == false)
                        {
                            selectProfile[i].delete = true;
                            selectProfile[i].deleteSelect.SetActive(true);
                        }
                        else
                        {
                            selectProfile[i].delete = false;
                            selectProfile[i].deleteSelect.SetActive(false);
                        }
                        break;
                    }
                }

            }
            else
            {
                UnityEngine.Debug.Log("SelectProfile : " + profileID);
                ProfilesManager profileManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);
                // Otherwise the profile becomes the selection both in memory and in persistence,
                // where ParentProfileEdit.Initialize reads it back. The grade card screen then
                // opens.
                profileManager.Selection.SelectProfile(profileID);
                profileManager.Persistence.WriteSelectedProfile(profileID);
                ScreenManager.Global.SetActiveScreen("screen_ParentsGradeCard");
            }
        }

        public void OnShowDeletePopup()
        {
            // Account information is required before any mark is checked.
            if (accountManager.Information.AccountInformation == null)
            {
                CommonUI.Instance.Notice(Localization.Localization.LT("NOT_PROFILE_CREATE"));
                return;
            }
            int count = selectProfile.Count;
            bool isDelete = false;
            bool isGuest = false;
            // Scans every marked slot. A marked slot whose name text is exactly "Guest" blocks
            // deletion, and that check comes before the nothing-marked notice.
            for (int i = 0; i < count; ++i)
            {
                if (selectProfile[i].delete == true)
                {
                    isDelete = true;
                    if (selectProfile[i].nameText.text.Equals("Guest"))
                    {
                        isGuest = true;
                    }
                }
            }
            if(isGuest)
            {
                CommonUI.Instance.Notice(Localization.Localization.LT("GUEST_INCLUDED_AND_CAN_NOT_BE_DELETED"));
                return;
            }
            if (isDelete)
            {
                deletePopup.SetActive(true);
            }
            else
            {
                CommonUI.Instance.Notice(Localization.Localization.LT("NOT_CHOICE_PROFILE"));
            }
        }

        public void OnCloseDeletePopup()
        {
            deletePopup.SetActive(false);
        }
        public void OnDeletePopupOK()
        {
            // Collects the profile IDs of all marked slots.
            bool IsDelete = false;
            int profileCount = selectProfile.Count;
            List<int> deleteIDs = new List<int>();
            for (int i = 0; i < profileCount; ++i)
            {
                if (selectProfile[i].delete == true)
                {
                    IsDelete = true;
                    deleteIDs.Add(selectProfile[i].profileData.ID);
                }
            }
            if (IsDelete == true)
            {
                ProfilesManager profileManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);
                List<int> profileIDs = new List<int>(profileManager.Listing.Profiles);
                profileCount = deleteIDs.Count;
                // Refuses when the marks cover as many IDs as the stored listing holds, or when
                // one or no profile exists. For example, with 3 profiles, marking all 3 is refused
                // and marking 2 goes through.
                if (profileIDs.Count == profileCount )
                {
                    OnCloseDeletePopup();
                    CommonUI.Instance.Notice(Localization.Localization.LT("CANT_DELETE_PROFILE"));
                    return;
                }
                if (profileIDs.Count <= 1)
                {
                    OnCloseDeletePopup();
                    CommonUI.Instance.Notice(Localization.Localization.LT("CANT_DELETE_PROFILE"));
                    return;
                }
                // After the request, the mode returns to None and the slots are rebuilt.
                // selectIndex is then set to -1, replacing the value Initialize read.
                CommonUI.Instance.Network.ProfileDelete(deleteIDs);
                currentProfileSelectType = ProfileSelectType.None;
                Initialize();
                selectIndex = -1;
                profileIDs.Clear();
            }
            else
            {
                // Nothing is marked, so the mode and popup are reset as on cancel before the
                // notice.
                OnDeletePopupCancel();
                CommonUI.Instance.Notice(Localization.Localization.LT("NOT_CHOICE_PROFILE"));
            }
        }

        public void OnDeletePopupCancel()
        {
            // Marks and delete icons are cleared only in Delete mode. The mode always ends as
            // None, with the popup hidden.
            if (currentProfileSelectType == ProfileSelectType.Delete)
            {
                int count = selectProfile.Count;
                for (int i = 0; i < count; ++i)
                {
                    if (selectProfile[i].delete)
                    {
                        selectProfile[i].delete = false;
                        selectProfile[i].deleteSelect.SetActive(false);
                    }
                }
            }
            currentProfileSelectType = ProfileSelectType.None;
            deletePopup.SetActive(false);
        }

        public void OnBack()
        {
            ProfilesManager profileManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);
            List<int> profileIDs = new List<int>(profileManager.Listing.Profiles);
            UnityEngine.Debug.Log("OnBack : " + profileIDs.Count);
            // With no stored profiles, the home menu opens instead of the previous screen.
            if (profileIDs.Count <= 0)
            {
                ScreenNavigationHelper.Instance.ButtonMoveSoundPlay("screen_HomeMenu");
                profileIDs.Clear();
                return;
            }
            ScreenManager.Global.SetPreviousScreen();
            profileIDs.Clear();
        }
        public void OnAccountInitialize()
        {
            // Network and backend access must both be available before the account screen opens.
            if (!AppSystem.AppStateVariables.NetworkAccessAvailable || !AppSystem.AppStateVariables.BackendAccessAvailable)
            {
                CommonUI.Instance.Notice(Localization.Localization.LT("DNS_FAILURE"));
                return;
            }
            ScreenNavigationHelper.Instance.ButtonMoveSoundPlay("screen_Account");
        }
        #region 화면이동

        /// <summary>
        /// 스크린이동
        /// </summary>
        /// <param name="screenID">스크린 ID</param>
        public void ScreenMove(string screenID)
        {
            // Passes the request to the shared screen navigation held by CommonUI.
            CommonUI.Instance.screenNavigation.ScreenMove(screenID);
        }
        #endregion

    }
}
