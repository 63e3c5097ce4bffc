using System;
using Accounts;
using AppSystem;
using CalmScript;
using BackendAPI;
using BackendAPI.Security;
using LibraryContent;
using Profiles;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LibraryContent.Database;
using System.Collections.Generic;
using System.Linq;

namespace ApplicationUI
{
	/// <summary>
	///
	/// Profile Select
	///
	/// </summary>

	public class ProfileSelect : MonoBehaviour
	{
		#region Data Stucture

		/// <summary>
		/// 현재 선택된 프로필 리스트 선택 타입.
		/// </summary>
		public enum ProfileSelectType
		{
			None = 0,		/* 아무것도 선택되지 않은 일반 상태. */
			Add,			/* 프로필 추가하기 선택 상태. */
			Delete			/* 프로필 삭제하기 선택 상태. */
		}

		/// <summary>
		/// 선택할 수 있는 프로필 정보.
		/// </summary>
		private class SelectProfile
		{
			public GameObject mainObject;						/* 리스트에 표시 될 선택지 객체. */
			public Text nameText;								/* 리스트에 표시 될 선택지 텍스트 객체. */
			public Image genderImage;							/* 리스트에 표시 될 성별 이미지 객체. */
			public Button characterChoice;						/* 리스트에 표시 될 버튼 객체. */
			public Image mainImage;								/* 리스트에 표시 될 메인 이미지 객체. */
			public GameObject deleteSelect;
			public GameObject selectImage;						/* 리스트에 표시 될 선택 이미지 객체. */
			public GameObject onObject;
			public GameObject offObject;
			public int index;									/* 선택지의 인덱스. */
			public ProfilesData.ProfileData profileData;		/* 프로필에 대한 데이터. */
			public bool delete;									/* 삭제를 선택했는지에 대한 여부. */
		}

		#endregion Data Stucture

		#region Serialized Members

		[SerializeField]
		[Tooltip("Profile select item prefab.")]
		private GameObject pfProfileSelectItem = null;			/* Profile Select UI 프리팹. */
		[SerializeField]
		[Tooltip("Profile select item parent object.")]
		private GameObject selectItemParent = null;				/* Profile Select 리스트 객체. */
		[SerializeField]
		[Tooltip("Delete popup object.")]
		private GameObject deletePopup = null;					/* 삭제 팝업 객체. */
		[SerializeField]
		[Tooltip("Gender icon sprites.")]
		private Sprite[] genderIcons = null;					/* 성별 아이콘 이미지. */
		[SerializeField]
		[Tooltip("Character picture sprites.")]
		private Sprite[] mainSprites = null;					/* 캐릭터 사진 이미지. */
		[SerializeField]
		[Tooltip("Login popup object.")]
		private GameObject signUpObject = null;					/* 일반 로그인 팝업창 */
		[SerializeField]
		[Tooltip("Login kakao popup object.")]
		private GameObject kakaoSignUpObject = null;			/* 카카오 로그인 팝업창 */
		[SerializeField]
		[Tooltip("")]
		private InputField email = null;						/* 로그인 이메일 */
		[SerializeField]
		[Tooltip("")]
		private InputField password = null;						/* 로그인 비밀번호 */

		/// <summary>
		/// Current profile select type property.
		/// </summary>
		public ProfileSelect.ProfileSelectType CurrentProfileSelectType
		{
			get
			{
				return currentProfileSelectType;
			}
			set
			{
				currentProfileSelectType = value;
			}
		}

		#endregion Serialized Members

		#region Constants

		/// <summary>
		/// 아무것도 선택하지 않고 삭제 선택을 눌렀을 때 표시할 로컬라이즈 키.
		/// </summary>
		private const string NoSelectedProfileError = "PROFILE_DELETE_NOT_SELECTED";

		#endregion // Constants

		#region Private Members

		private ProfileSelect.ProfileSelectType currentProfileSelectType;		/* 현재 프로필 리스트의 선택 상태. */
		private List<SelectProfile> selectProfile = new List<SelectProfile>();	/* Profile Select UI에 표시할 정보들 리스트. */

		private string errorText = string.Empty;								/* 로그인 에러창에 표시될 텍스트 */
		private bool errorFinished = false;										/* 로그인 에러창이 띄워졌는지 확인하는 변수 */

		private bool loginFinished = false;
		private bool forgotPasswordFinished = false;
		private bool loginFail = false;
		private int selectIndex = 0;
		private bool isTryingAutoLogin = false;
		private AccountManager accountManager = null;							/* Account Manager */
		#endregion // Private Members

		/// <summary>
		/// Unity 함수중 Profile Select Class가 시작할 때 호출하는 함수.
		/// 이곳에서는 Account Manager를 초기화합니다.
		/// </summary>
		private void Start()
		{
			accountManager = AccountManager.Instance();
			accountManager.Profiles.OnProfilesChanged += Profiles_OnProfilesChanged;
		}

		/// <summary>
		/// Profile이 변경 될때 호출하는 함수.
		/// </summary>
		private void Profiles_OnProfilesChanged()
		{
			Initialize();
		}

		/// <summary>
		/// Profile select UI 객체가 파괴될 때 호출하는 델리게이트를 등록해제합니다.
		/// </summary>
		private void OnDestroy()
		{
			accountManager.Profiles.OnProfilesChanged -= Profiles_OnProfilesChanged;
		}

		/// <summary>
		/// Profile select UI를 초기화 합니다.
		/// </summary>
		public void Initialize()
		{
			Debug.Log("Profile select Initialize");

			signUpObject.SetActive(false);
			kakaoSignUpObject.SetActive(false);

			for (int i = 0; i < selectProfile.Count; i++)
			{
				if (selectProfile[i].mainObject != this.gameObject)
				{
					Destroy(selectProfile[i].mainObject);
				}
			}

			OnCloseDeletePopup();
			selectProfile.Clear();
			currentProfileSelectType = ProfileSelect.ProfileSelectType.None;
			ProfilesManager profileManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);
			List<int> profilesIDList = new List<int>(profileManager.Listing.Profiles);

			selectIndex = profileManager.Selection.SelectedProfile;

			int index = 0;

			for (int i = 0; i < profilesIDList.Count; i++)
			{
				ProfilesData.ProfileData profileData = profileManager.Data.GetProfileData(profilesIDList[i]);
				SelectProfile selectProfiles = new SelectProfile();
				selectProfiles.profileData = profileData;
				selectProfiles.index = index;
				selectProfiles.mainObject = Instantiate(pfProfileSelectItem);
				selectProfiles.nameText = selectProfiles.mainObject.transform.Find("On/ItemBG/GenderIcon/Name")
					.GetComponent<Text>();
				selectProfiles.genderImage = selectProfiles.mainObject.transform.Find("On/ItemBG/GenderIcon")
					.GetComponent<Image>();
				selectProfiles.characterChoice = selectProfiles.mainObject.transform.Find("On")
					.GetComponent<Button>();
				selectProfiles.mainImage = selectProfiles.mainObject.transform.Find("On/ItemBG/MainIcon")
					.GetComponent<Image>();
				selectProfiles.deleteSelect = selectProfiles.mainObject.transform.Find("On/ItemBG/MainIcon/DeleteIcon")
					.gameObject;
				selectProfiles.selectImage = selectProfiles.mainObject
					.transform.Find("On/ItemBG/SelectImage").gameObject;
				selectProfiles.onObject = selectProfiles.mainObject.transform.Find("On").gameObject;
				selectProfiles.offObject = selectProfiles.mainObject.transform.Find("Off").gameObject;

				selectProfile.Add(selectProfiles);
				selectProfile[index].nameText.text = profileData.Name;
				selectProfile[index].genderImage.sprite = (profileData.Gender == 0) ? 
					genderIcons[0] : genderIcons[1];
				selectProfile[index].characterChoice.onClick.AddListener(delegate { OnCharacterChoice(profileData.ID); });
				selectProfile[index].mainImage.sprite = mainSprites[profileData.CharacterIndex];
				selectProfile[index].deleteSelect.SetActive(false);
				selectProfile[index].onObject.SetActive(true);
				selectProfile[index].offObject.SetActive(false);
				selectProfile[index].mainObject.transform.SetParent(selectItemParent.transform);
				selectProfile[index].mainObject.transform.localScale = Vector3.one;

				if (selectIndex == profilesIDList[i])
				{
					selectProfile[index].selectImage.SetActive(true);
				}
				else
				{
					selectProfile[index].selectImage.SetActive(false);
				}
				index++;
			}
			while (index < 4)
			{
				var selectProfiles = new SelectProfile();
				selectProfiles.mainObject = Instantiate(pfProfileSelectItem);
				selectProfiles.onObject = selectProfiles.mainObject.transform.Find("On").gameObject;
				selectProfiles.offObject = selectProfiles.mainObject.transform.Find("Off").gameObject;

				selectProfile.Add(selectProfiles);
				selectProfile[index].mainObject.transform.SetParent(selectItemParent.transform);
				selectProfile[index].mainObject.transform.localScale = Vector3.one;
				selectProfile[index].onObject.SetActive(false);
				selectProfile[index].offObject.SetActive(true);
				index++;
			}
		}

		/// <summary>
		/// Profile 삭제 버튼을 클릭 했을 때 호출된 함수.
		/// </summary>
		public void OnProfileDelete()
		{
			int selectCount = selectProfile.Count;
			bool isSelected = false;

			for (int i = 0; i < selectCount; i++)
			{
				if (selectProfile[i].delete)
				{
					isSelected = true;
				}
			}

			if (isSelected)
			{
				deletePopup.SetActive(true);
			}
			else
			{
				string message = Localization.Localization.LT(NoSelectedProfileError);
				OnShowOneButtonPopup(message);
			}
		}

		/// <summary>
		/// 팝업 메시지에서 OK 버튼을 클릭 했을 때 호출된 함수.
		/// </summary>
		public void OnDeletePopupOK()
		{
			bool isSelected = false;
			int count = selectProfile.Count;
			List<int> profileIDs = new List<int>();

			for (int i = 0; i < count; i++)
			{
				if (selectProfile[i].delete)
				{
					isSelected = true;
					profileIDs.Add(selectProfile[i].profileData.ID);
				}
			}

			if (isSelected)
			{
				var profileManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);
				count = profileIDs.Count;

				for (int i = 0; i < count; i++)
				{
					int profileID = profileIDs[i];
					profileManager.Listing.RemoveProfile(profileID);
					profileManager.Persistence.EraseData(profileID);
					profileManager.Persistence.ErasePhoto(profileID);
				}

				currentProfileSelectType = ProfileSelect.ProfileSelectType.None;
				Initialize();
				selectIndex = -1;
			}
			else
			{
				OnDeletePopupCancel();
				string message = Localization.Localization.LT(NoSelectedProfileError);
				OnShowOneButtonPopup(message);
			}
		}

		/// <summary>
		/// 팝업 메시지에서 Cancel버튼을 클릭 했을 때 호출되는 함수.
		/// </summary>
		public void OnDeletePopupCancel()
		{
			if (currentProfileSelectType == ProfileSelect.ProfileSelectType.Delete)
			{
				for (int i = selectProfile.Count, j = 0; j < i; j++)
				{
					if (selectProfile[j].delete)
					{
						selectProfile[j].delete = false;
						selectProfile[j].deleteSelect.SetActive(false);
					}
				}
			}

			currentProfileSelectType = ProfileSelect.ProfileSelectType.None;
			deletePopup.SetActive(false);
		}

		/// <summary>
		/// Profile Select UI의 선택지를 선택했을 때 호출되는 함수.
		/// </summary>
		/// <param name="profileID">Profile identifier.</param>
		public void OnCharacterChoice(int profileID)
		{
			if (currentProfileSelectType == ProfileSelect.ProfileSelectType.Delete)
			{
				for (int i = selectProfile.Count, j = 0; j < i; j++)
				{
					if (selectProfile[j].profileData.ID == profileID)
					{
						if (selectProfile[j].delete == false)
						{
							selectProfile[j].delete = true;
							selectProfile[j].deleteSelect.SetActive(true);
						}
						else
						{
							selectProfile[j].delete = false;
							selectProfile[j].deleteSelect.SetActive(false);
						}
						break;
					}
				}
			}
			else
			{
				ProfilesManager profileManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);
				profileManager.Selection.SelectProfile(profileID);
				profileManager.Persistence.WriteSelectedProfile(profileID);
			}
		}

		/// <summary>
		/// 팝업창 닫기.
		/// </summary>
		public void OnCloseDeletePopup()
		{
			deletePopup.SetActive(false);
		}

		private void AutoLogin(bool offline)
		{
			if (offline == false)
			{
				AccountManager.Instance().Authentication.AutoLogin(LoginFinished);
			}
			else
			{
				AccountManager.Instance().Authentication.AutoLoginOffline(LoginFinished);
			}
		}

		/// <summary>
		/// 로그인 버튼
		/// </summary>
		public void OnLogin()
		{
			if (email.text.Equals(string.Empty))
			{
				errorText = Localization.Localization.LT("EMAIL_EMPTY");
				errorFinished = true;
				return;
			}
			else if (password.text.Equals(string.Empty))
			{
				errorText = Localization.Localization.LT("PASSWORD_EMPTY");
				errorFinished = true;
				return;
			}

			if (CheckPasswordIsValid(email.text, password.text) == true)
			{
				AccountManager.Instance().Authentication.AuthenticatePassword(email.text, password.text, LoginFinished);
			}
		}

		/// <summary>
		/// 비밀번호 찾기 버튼
		/// </summary>
		public void OnForgotPassword()
		{
			if (email.text.Equals(string.Empty))
			{
				errorText = Localization.Localization.LT("EMAIL_EMPTY");
				errorFinished = true;
				return;
			}
			
			AccountManager.Instance().ForgotPassword(email.text, ForgotPasswordFinished);
		}

		/// <summary>
		/// 로그인 팝업창 InputField Empty
		/// </summary>
		private void SignStringEmpty()
		{
			email.text = string.Empty;
			password.text = string.Empty;
		}

		/// <summary>
		/// InputField 텍스트 Empty
		/// </summary>
		public void OnStringEmpty(InputField text)
		{
			text.text = string.Empty;
		}

		/// <summary>
		/// 로그인 완료 후 정보 유무
		/// </summary>
		/// <param name="successful"></param>
		/// <param name="request"></param>
		/// <param name="message"></param>
		private void LoginFinished(bool successful, APIRequest request, string message)
		{
			if (successful == false)
			{
				if (request != null)
				{
					Debug.LogErrorFormat("Login Error: {0} : {1}", request.Error, request.ErrorValue);
				}
				loginFail = true;
				return;
			}

			loginFinished = true;
			Debug.LogFormat("LoginFinished.Finished {0} {1}", successful, message);
		}

		private void ForgotPasswordFinished(bool successful, APIRequest request, string message)
		{
			if (successful == false && request != null)
			{
				Debug.LogErrorFormat("ForgotPassword Error: {0} : {1}", request.Error, request.ErrorValue);
				errorText = Localization.Localization.LT(request.Error);
				errorFinished = true;
				return;
			}

			forgotPasswordFinished = true;
			errorText = Localization.Localization.LT("FORGOT_PASSWORD");
			Debug.LogFormat("ForgotPassword.Finished {0} {1}", successful, message);
		}
		
		/// <summary>
		/// 자동 로그인
		/// </summary>
		/// <returns></returns>
		private bool TryAutoLoginAccount()
		{
			Session session = Session.DefaultSession;
			if (session != null && session.IsAccountSession) // Already Login
			{
				return false;
			}

			// autologin
			if (AccountManager.Instance().Information.HaveAutoLoginData() == false)
			{
				return false;
			}

			if (AppStateVariables.NetworkAccessAvailable == false || AppStateVariables.BackendAccessAvailable == false)
			{
				CommonUI.Instance.OverlayLoading(true);
				AutoLogin(true);
				return true;
			}

			if (session != null) // Session exists (even anonymous)
			{
				if (AppStateVariables.NetworkAccessAvailable == true && AppStateVariables.BackendAccessAvailable == true)
				{
					CommonUI.Instance.OverlayLoading(true);
					AutoLogin(false);
					return true;
				}
			}

			return false;
		}

		private void Update()
		{
			AccountManager accountManager = AccountManager.Instance();
			if (accountManager.Information.AutoLoginInformation == null && !this.isTryingAutoLogin)
			{
				this.isTryingAutoLogin = TryAutoLoginAccount();
			}

			if (loginFinished)
			{
				isTryingAutoLogin = false;
				loginFinished = false;
				Initialize();
				CommonUI.Instance.OverlayLoading(false);
			}

			if (loginFail)
			{
				isTryingAutoLogin = false;
				CommonUI.Instance.OverlayLoading(false);
				SignStringEmpty();
				OnShowLoginPopup();
				loginFail = false;
			}

			if(forgotPasswordFinished)
			{
				OnShowOneButtonPopup(errorText);
				forgotPasswordFinished = false;
			}

			if (errorFinished)
			{
				OnShowOneButtonPopup(errorText);
				errorFinished = false;
			}
		}

		/// <summary>
		/// 비밀번호 확인
		/// </summary>
		/// <param name="email"></param>
		/// <param name="password"></param>
		/// <returns></returns>
		private bool CheckPasswordIsValid(string email, string password)
		{
			PasswordPolicy activePolicy = PasswordPolicy.ActivePolicy;
			string policyErrorMessage = string.Empty;
			long? retryAfterMilliseconds = 0L;
			bool passwordIsValid = activePolicy.MatchPasswordWithUserInfo(password, email, out policyErrorMessage, out retryAfterMilliseconds);

			if (passwordIsValid == false)
			{
				errorText = Localization.Localization.LT(policyErrorMessage);
				errorFinished = true;
			}

			return passwordIsValid;
		}

		/// <summary>
		/// 내부에서 OneButton 팝업창 띄우기
		/// </summary>
		private void OnShowOneButtonPopup(string message)
		{
			CommonUI.Instance.Notice(message);
		}

		/// <summary>
		/// 로그인 팝업창 열기
		/// </summary>
		public void OnShowLoginPopup()
		{
			signUpObject.SetActive(true);
		}

		/// <summary>
		/// 로그인 팝업창 닫기
		/// </summary>
		public void OnCloseLoginPopup()
		{
			signUpObject.SetActive(false);
		}

		/// <summary>
		/// 화면이 넘어가는 상황에 Screen ID를 통해 넘어가는 화면을 수정하는 함수
		/// </summary>
		/// <param name="screenID"></param>
		public void ScreenMove(string screenID)
		{
			CommonUI.Instance.screenNavigation.ScreenMove(screenID);
		}

		/// <summary>
		/// 화면을 전 화면으로 돌아가는 함수
		/// (이전 화면을 저장을 해두었기 때문에 이런 Back 함수가 가능)
		/// </summary>
		public void ScreenBack()
		{
			CommonUI.Instance.screenNavigation.ScreenBack();
		}

		public void KakaoSingPopupClose()
		{
			kakaoSignUpObject.SetActive(false);
		}

		public void OnKakaoLogin()
		{
			CommonUI.Instance.KakaoLogin(KakaoSingPopupClose);
		}
	}
}
