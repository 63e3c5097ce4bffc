/*
 * Connects account, profile, promo code and payment backend calls to the app's UI. Public methods
 * start a request, usually turn on the loading overlay and store the caller's callback in
 * onFinished. Most backend callbacks only set boolean flags and errorText, and Update, which Unity
 * calls each frame, acts on those flags: it shows a notice, stops the overlay, or runs WaitFinish
 * after a half-second Invoke delay to fire the stored callback. A profile change reported by the
 * account layer sets profileRefresh, and if the local listing is then empty, a guest profile is
 * created and, for account sessions, moved to a server profile together with its progression.
 * purchasedCourses keeps a copy of the course expiry dates so that a promo code result can be
 * compared against it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BackendAPI;
using static BackendAPI.PromoCode;
using Accounts;
using LibraryContent.Database;
using LibraryContent;
using Localization;
using ResourceManager;
using Payment;
using ProfilesData = Profiles.ProfilesData;
using ProfilesManager = Profiles.ProfilesManager;
using ProfilesPersistence = Profiles.ProfilesPersistence;
using Versioning;
using LibraryProgression;

namespace ApplicationUI
{
	public class NetworkManager : MonoBehaviour
	{
		/// <summary>
		/// Holds the text that Error shows, used for both failure messages and success notices, so
		/// the last writer before Update runs wins.
		/// </summary>
		private string errorText = string.Empty;
		private AccountManager accountManager;
		/// <summary>
		/// Single callback slot: a newer request overwrites a pending callback, and WaitFinish
		/// clears it after calling it.
		/// </summary>
		private Account.CallMethod onFinished;

		private bool errorFinished;
		private bool profileRefresh;

		private bool loginFinished;
		private bool registerFinished;
		private bool forgotPasswordFinished;
		private bool changePasswordFinished;
		private bool updateSubscription;
		/// <summary>
		/// Once true, no further purchase handler is subscribed, so the handler picked by the first
		/// PaymentInitialize call stays in place until OnDestroy removes it.
		/// </summary>
		private bool paymentEventAdd;

		/// <summary>
		/// Only the first Awake assigns this; later instances do not replace it.
		/// </summary>
		public static NetworkManager Instance = null;

		private bool loadingOff;

		/// <summary>
		/// Keys are course ids as text (PromoCodeFinish parses them with int.Parse), and values are
		/// expiry dates; it stays null until UpdatePurchasedCourses runs.
		/// </summary>
		private Dictionary<string, DateTime> purchasedCourses;

		void Awake()
		{
			if(Instance == null) {
				Instance = this;
			}

			if(accountManager == null) {
				accountManager = AccountManager.Instance();
			}
			// Called with no arguments, so it turns on the overlay when CommonUI exists and
			// subscribes the subscription purchase handler when a Payment instance exists.
			PaymentInitialize();

			if(accountManager != null) {
				accountManager.Profiles.OnProfilesChanged += new AccountProfiles.ProfilesChanged(Profiles_OnProfilesChanged);
			}
		}

		void Profiles_OnProfilesChanged()
		{
			profileRefresh = true;
		}

		void OnDestroy()
		{
			if(Payment.Payment.Instance != null && paymentEventAdd) {
				Payment.Payment.Instance.OnPurchaseFinished -= Payment_OnPurchaseFinished;
				paymentEventAdd = false;
			}
			if(accountManager != null) {
				// Removing through a new delegate instance works because delegates compare equal
				// by target and method.
				accountManager.Profiles.OnProfilesChanged -= new AccountProfiles.ProfilesChanged(Profiles_OnProfilesChanged);
			}
		}

		void Update()
		{
			// The flags are handled in this fixed order, so a flag set by a handler further down,
			// such as errorFinished from RegisterFinish, is only acted on in the next frame.
			if(errorFinished) {
				Error();
			}
			if(loginFinished) {
				LoginFinish();
			}
			if(registerFinished) {
				RegisterFinish();
			}
			if(forgotPasswordFinished) {
				ForgotPasswordFinish();
			}
			if(changePasswordFinished) {
				ChangePasswordFinish();
			}
			if(updateSubscription) {
				UpdateSubscription();
			}
			if(loadingOff) {
				loadingOff = false;
				LoadingStop();
			}
			if(profileRefresh) {
				Debug.LogFormat("Refreshing Profiles");
				ProfilesManager profilesManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);
				IEnumerable<int> profileListing = profilesManager.Listing.Profiles;
				List<int> profileList = new List<int>(profileListing);
				Debug.LogFormat("Profile Count: {0}", profileList.Count);

				// if no profile exsit : can create profile at first connection (guest profile)
				if(profileList.Count <= 0) {
					Debug.LogFormat("Creating and synchronizing guest profile.");
					ProfileGuestDataServerApply();
				}
				profileRefresh = false;
			}
		}

		private void Error()
		{
			errorFinished = false;
			CommonUI.Instance.Notice(errorText);
			LoadingStop();
		}

		private void LoadingStart()
		{
			if(CommonUI.Instance != null) {
				CommonUI.Instance.OverlayLoading(true);
			}
		}

		private void LoadingStop()
		{
			CommonUI.Instance.OverlayLoading(false);
		}

		public void Login(string email, string password, Account.CallMethod call)
		{
			LoadingStart();
			onFinished = call;
			accountManager.Authentication.AuthenticatePassword(email, password, LoginFinished);
		}

		private void LoginFinished(bool successful, APIRequest request, string message)
		{
			// An error is only shown when a request object is present; otherwise the message
			// decides which path is taken.
			if(!successful && request != null) {
				errorText = request.Error.LT();
				errorFinished = true;
				return;
			}

			// This message marks the profile synchronization step rather than the end of login, so
			// it only triggers the empty-listing check in Update.
			if(message.Equals("SynchronizeAccountProfiles")) {
				profileRefresh = true;
			} else {
				loginFinished = true;
				Debug.LogFormat("LoginFinished.Finished {0} {1}", successful, message);
			}
		}

		private void LoginFinish()
		{
			loginFinished = false;
			// The course snapshot is refreshed before the callback, so later promo code
			// comparisons are made against the logged-in account's courses.
			UpdatePurchasedCourses();
			Invoke("WaitFinish", 0.5f);
		}

		/// <summary>
		/// Always leaves purchasedCourses non-null: an empty dictionary when the manager, the
		/// information or its dictionary is missing, and otherwise a new dictionary filled with
		/// copied entries.
		/// </summary>
		public void UpdatePurchasedCourses()
		{
			if(accountManager == null) {
				purchasedCourses = new Dictionary<string, DateTime>();
				return;
			}
			PurchasedCoursesInformation newInfo = accountManager.Information.PurchasedCoursesInformation;
			if(newInfo == null) {
				purchasedCourses = new Dictionary<string, DateTime>();
				return;
			}

			Dictionary<string, DateTime> copyBase = newInfo.PurchasedCourses;
			if(copyBase == null) {
				purchasedCourses = new Dictionary<string, DateTime>();
				return;
			}
			purchasedCourses = new Dictionary<string, DateTime>(copyBase);
			Debug.LogFormat("Update puchasedCourses finished. Count : {0}", purchasedCourses.Count);
		}

		/// <summary>
		/// Runs WaitFinish right away with no delay, so the stored callback fires and the overlay
		/// stops at once, after a local guest profile has been created and selected.
		/// </summary>
		public void LogOut()
		{
			accountManager.Authentication.Deauthenticate();
			ProfileGuestCreate();
			WaitFinish();
			PlayerPrefs.DeleteKey("ApplicationUI.PlayCheck");
		}

		/// <summary>
		/// Creates a local-only guest profile, writes it, selects it and saves the selection;
		/// nothing is sent to the server.
		/// </summary>
		private void ProfileGuestCreate()
		{
			ProfilesManager profilesManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);

			int newProfileID = profilesManager.Listing.AddProfile();
			profilesManager.Data.SetAgeYears(newProfileID, 2017);
			profilesManager.Data.SetProfileName(newProfileID, "Guest");
			profilesManager.Data.SetCharacterIndex(newProfileID, 0);
			profilesManager.Data.SetGender(newProfileID, 1);

			ProfilesData.ProfileData newProfile = profilesManager.Data.GetProfileData(newProfileID);
			profilesManager.Persistence.WriteData(newProfileID, newProfile.ToBytes());
			profilesManager.Selection.SelectProfile(newProfileID);
			profilesManager.Persistence.WriteSelectedProfile(newProfileID);
		}

		public void Register(string email, string password, Account.CallMethod call)
		{
			LoadingStart();
			onFinished = call;
			accountManager.Register(email, password, RegisterFinished);
		}

		private void RegisterFinished(bool successful, APIRequest request, string message)
		{
			if(!successful && request != null) {
				Debug.LogErrorFormat("Register Error: {0} : {1}", request.Error, request.ErrorValue);
				errorText = request.Error.LT();
				errorFinished = true;
				return;
			}
			registerFinished = true;
			Debug.LogFormat("OnRegister.Finished {0} {1}", successful, message);
		}

		private void RegisterFinish()
		{
			// Schedules the callback and queues a registration notice; Update has already passed
			// its errorFinished check this frame, so the notice appears in the next frame.
			Invoke("WaitFinish", 0.5f);
			registerFinished = false;
			errorText = "PROFILE_REGISTER".LT();
			errorFinished = true;
		}

		/// <summary>
		/// Does not touch onFinished; the overlay is stopped by Error when the notice is shown.
		/// </summary>
		public void ForgetPassword(string email)
		{
			LoadingStart();
			accountManager.ForgotPassword(email, ForgotPasswordFinished);
		}

		private void ForgotPasswordFinished(bool successful, APIRequest request, string message)
		{
			if(!successful && request != null) {
				Debug.LogErrorFormat("ForgotPassword Error: {0} : {1}", request.Error, request.ErrorValue);
				errorText = request.Error.LT();
				errorFinished = true;
				return;
			}
			// The success text is set here, but the notice only appears after ForgotPasswordFinish
			// raises errorFinished during Update.
			forgotPasswordFinished = true;
			errorText = "FORGOT_PASSWORD".LT();
			Debug.LogFormat("ForgotPassword.Finished {0} {1}", successful, message);
		}

		private void ForgotPasswordFinish()
		{
			forgotPasswordFinished = false;
			errorFinished = true;
		}

		public void ChangePassword(string currentPassword, string newPassword, Account.CallMethod call)
		{
			LoadingStart();
			onFinished = call;
			accountManager.PasswordChange(currentPassword, newPassword, ChangePasswordFinished);
		}

		private void ChangePasswordFinished(bool successful, APIRequest request, string message)
		{
			if(!successful && request != null) {
				Debug.LogErrorFormat("PasswordChange Error: {0} : {1}", request.Error, request.ErrorValue);
				errorText = request.Error.LT();
				errorFinished = true;
				return;
			}
			// Sets both flags, so Update shows the notice and then runs ChangePasswordFinish,
			// which logs the user out.
			changePasswordFinished = true;
			errorText = "PASSWORD_CHANGE_FINISH".LT();
			errorFinished = true;
		}

		private void ChangePasswordFinish()
		{
			changePasswordFinished = false;
			errorFinished = true;

			// LogOut calls WaitFinish directly, so the ChangePassword callback runs in this same
			// frame.
			LogOut();
		}
		public void PromoCode(string promocode, Account.CallMethod call)
		{
			LoadingStart();
			onFinished = call;
			accountManager.SendPromoCode(promocode, PromoCodeFinish);
		}

		private void PromoCodeFinish(bool successful, APIRequest request, string message)
		{
			if(!successful && request != null) {
				Debug.LogErrorFormat("Register Error: {0} : {1}", request.Error, request.ErrorValue);
				errorText = request.Error.LT(true);
				errorFinished = true;
				return;
			}

			// The cast assumes a success response from SendPromoCode carries a
			// PromoCodeActivationResult.
			APIRequest<PromoCodeActivationResult> activationRequest = request as APIRequest<PromoCodeActivationResult>;
			PromoCodeActivationResult result = activationRequest.Response;
			// A subscription result only produces a notice when its expiry lies in the future;
			// otherwise the code is treated as a course activation and compared with the stored
			// snapshot.
			if(result.SubscriptionType != SubscriptionType.None) {
				if(result.StandardSubscriptionExpiryDate > DateTime.UtcNow) {
					Debug.LogWarningFormat("'All Access' is now available. until {0}", result.StandardSubscriptionExpiryDate);
					errorText = string.Format("ALL_ACCESS_SUCCESS".LT(true), "Learn to Read", result.StandardSubscriptionExpiryDate.ToString("MM/dd/yyyy"));
					errorFinished = true;
				}
			} else {
				// Yields only the courses that are new to the snapshot; a null result means one of
				// the two dictionaries was missing, and the method stops with no notice and no
				// reload.
				Dictionary<string, DateTime> recentlyCourses = GetRecentlyActivatedCourse(result.PurchasedCourses, purchasedCourses);

				if(recentlyCourses == null) {
					return;
				}

				// Empty means the code activated a course already owned, so the courses whose
				// expiry changed are looked up instead.
				if(recentlyCourses.Count <= 0) {
					Debug.Log("Activated course that user already has.");

					recentlyCourses = FindCourseShouldUpdateDate(result.PurchasedCourses, purchasedCourses);
					if(recentlyCourses == null) {
						return;
					}
				}

				// Each course overwrites errorText, so when several are returned only the last
				// one's message is shown.
				foreach(KeyValuePair<string, DateTime> course in recentlyCourses) {
					if(course.Value > DateTime.UtcNow) {
						int id = int.Parse(course.Key);
						Course courseDB = ContentApplication.ContentDatabase.GetCourseByID(id);
						if(courseDB == null) {
							continue;
						}
						errorText = string.Format("PROMOCODE_SUCCESS".LT(true), courseDB.Name, course.Value.ToString("MM/dd/yyyy"));
						errorFinished = true;
					} else {
						errorText = "PROMOCODE_FAILED_EXPIRED".LT(true);
						errorFinished = true;
					}
				}
				// 쿠폰을 사용한 경우 백엔드 상 다시 퍼체스드 코스를 받기 때문에, 언제든 purchasedCourses를 갱신 해준다.
				UpdatePurchasedCourses();
			}
			// Both branches reload subscription information, and the reload callback sets
			// updateSubscription whatever its result, so Update then runs the stored callback
			// through WaitFinish.
			accountManager.ReloadSubscriptionInformation((bool reloadSuccessful, APIRequest reloadRequest, string reloadMessage) => {
				updateSubscription = true;
			});
			Debug.LogFormat("PromoCodeFinish : {0} {1} {2}", message, request, successful);
		}

		/// <summary>
		/// Returns the backend entries whose keys are absent from prevCourses. Example: backend
		/// {"3": d1, "7": d2} and prev {"3": d1} give {"7": d2}.
		/// </summary>
		private Dictionary<string, DateTime> GetRecentlyActivatedCourse(Dictionary<string, DateTime> coursesFromBackend, Dictionary<string, DateTime> prevCourses)
		{
			if(coursesFromBackend == null || prevCourses == null) {
				Debug.LogError("Get recently activated courses dictionary is failed.");
				return null;
			}
			Dictionary<string, DateTime> result = new Dictionary<string, DateTime>(coursesFromBackend);
			foreach(KeyValuePair<string, DateTime> course in prevCourses) {
				result.Remove(course.Key);
			}
			return result;
		}

		/// <summary>
		/// Works only when both dictionaries have the same count; it drops keys whose dates match
		/// and keeps the later date for the rest. Example: backend {"3": Mar} and prev {"3": Jan}
		/// give {"3": Mar}, while backend {"3": Jan} and prev {"3": Jan} give an empty dictionary.
		/// </summary>
		private Dictionary<string, DateTime> FindCourseShouldUpdateDate(Dictionary<string, DateTime> coursesFromBackend, Dictionary<string, DateTime> prevCourses)
		{
			if(coursesFromBackend == null || prevCourses == null) {
				Debug.LogError("Find course should update date is failed.");
				return null;
			}
			if(coursesFromBackend.Count != prevCourses.Count) {
				Debug.LogErrorFormat("Courses count is different. Don't need to find. Back : {0}, Local {1}", coursesFromBackend.Count, prevCourses.Count);
				return null;
			}
			Dictionary<string, DateTime> result = new Dictionary<string, DateTime>(coursesFromBackend);
			foreach(KeyValuePair<string, DateTime> course in prevCourses) {
				DateTime date;
				if(result.TryGetValue(course.Key, out date)) {
					if(date == course.Value) {
						result.Remove(course.Key);
					} else {
						result[course.Key] = date > course.Value ? date : course.Value;
					}
				}
			}
			return result;
		}



		public void PaymentBuy(string productId, SubscriptionType subscriptionType, int subscriptionPeriod, int courseID = 0, Account.CallMethod call = null)
		{
			// Initializing first makes courseID choose the course handler over the subscription
			// handler, unless a handler is already subscribed.
			PaymentInitialize(call, courseID);
			PaymentBackend.Purchase(productId, subscriptionType, subscriptionPeriod, courseID);
		}
		/// <summary>
		/// Always turns on the overlay; a null call keeps the callback already stored.
		/// </summary>
		public void PaymentInitialize(Account.CallMethod call = null, int courseID = 0)
		{
			LoadingStart();
			if(call != null) {
				onFinished = call;
			}
			if(Payment.Payment.Instance != null && paymentEventAdd == false) {
				if(courseID > 0) {
					Payment.Payment.Instance.OnPurchaseFinished += Payment_OnPurchaseCourseFinished;
				} else {
					Payment.Payment.Instance.OnPurchaseFinished += Payment_OnPurchaseFinished;
				}
				paymentEventAdd = true;
			}
		}

		/// <summary>
		/// The outcome arguments are not read; subscription information is reloaded either way, and
		/// then updateSubscription is set.
		/// </summary>
		private void Payment_OnPurchaseFinished(bool successful, string productID, string error)
		{
			accountManager.ReloadSubscriptionInformation((bool success, APIRequest request, string message) => {
				updateSubscription = true;
			});
		}

		/// <summary>
		/// A course purchase reloads course information rather than subscription information, then
		/// goes through the same updateSubscription path.
		/// </summary>
		private void Payment_OnPurchaseCourseFinished(bool successful, string productID, string error)
		{
			accountManager.ReloadCoursesInformation((bool success, APIRequest request, string message) => {
				updateSubscription = true;
			});
		}

		/// <summary>
		/// The age must be numeric text for int.Parse. The profile is always created and selected
		/// locally; only account sessions also create it on the server with the overlay shown.
		/// </summary>
		public void ProfileCreate(string age, string name, int characterIdx, int gender)
		{
			ProfilesManager profilesManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);

			int newProfileID = profilesManager.Listing.AddProfile();
			profilesManager.Data.SetAgeYears(newProfileID, int.Parse(age));
			profilesManager.Data.SetProfileName(newProfileID, name);
			profilesManager.Data.SetCharacterIndex(newProfileID, characterIdx);
			profilesManager.Data.SetGender(newProfileID, gender);

			ProfilesData.ProfileData newProfile = profilesManager.Data.GetProfileData(newProfileID);
			profilesManager.Persistence.WriteData(newProfileID, newProfile.ToBytes());
			profilesManager.Selection.SelectProfile(newProfileID);
			profilesManager.Persistence.WriteSelectedProfile(newProfileID);

			Session session = Session.DefaultSession;
			if(session != null && session.IsAccountSession) {
				LoadingStart();
				accountManager.Profiles.CreateAccountProfile(profilesManager.Data.GetProfileData(newProfileID), CrateProfileDone);
			}
		}

		/// <summary>
		/// Stops the overlay through the loadingOff flag whether or not the server call succeeded.
		/// </summary>
		private void CrateProfileDone(bool successful, APIRequest request, int profileID)
		{
			Debug.LogFormat("CrateProfileDone = {0} {1} {2}", successful, request, profileID);
			loadingOff = true;
		}

		/// <summary>
		/// Edits the currently selected profile; the server edit is only sent in an account session
		/// and when that id is positive.
		/// </summary>
		public void ProfileEdit(string age, string name, int characterIdx, int gender)
		{
			ProfilesManager profilesManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);
			int newProfileID = profilesManager.Selection.SelectedProfile;
			profilesManager.Data.SetAgeYears(newProfileID, int.Parse(age));
			profilesManager.Data.SetProfileName(newProfileID, name);
			profilesManager.Data.SetCharacterIndex(newProfileID, characterIdx);
			profilesManager.Data.SetGender(newProfileID, gender);

			ProfilesData.ProfileData newProfile = profilesManager.Data.GetProfileData(newProfileID);
			profilesManager.Persistence.WriteData(newProfileID, newProfile.ToBytes());

			Session session = Session.DefaultSession;
			if(session != null && session.IsAccountSession && newProfileID > 0) {
				LoadingStart();
				accountManager.Profiles.EditAccountProfile(newProfileID, profilesManager.Data.GetProfileData(newProfileID), EditProfileDone);
			}
		}

		private void EditProfileDone(bool successful, APIRequest request, int profileID)
		{
			Debug.LogFormat("EditProfileDone = {0} {1} {2}", successful, request, profileID);
			loadingOff = true;
		}

		/// <summary>
		/// Each id is removed from the listing (an unlisted id is logged and skipped), and its data
		/// and photo are erased either way. If the selected profile was deleted, the first
		/// remaining profile is selected; if none remain, the selection is left unchanged.
		/// </summary>
		public void ProfileDelete(List<int> IDs)
		{
			LoadingStart();
			ProfilesManager profilesManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);
			bool changeSelectedProfile = false;
			for(int i = 0, cntI = IDs.Count; i < cntI; ++i) {
				int deleteProfileID = IDs[i];
				try {
					profilesManager.Listing.RemoveProfile(deleteProfileID);
				} catch(Exception) {
					Debug.LogWarningFormat("Trying to delete profile which isn't listed: {0}", deleteProfileID);
				}
				profilesManager.Persistence.EraseData(deleteProfileID);
				profilesManager.Persistence.ErasePhoto(deleteProfileID);
				if(profilesManager.Selection.SelectedProfile == deleteProfileID) {
					changeSelectedProfile = true;
				}
			}
			List<int> profileList = new List<int>(profilesManager.Listing.Profiles);
			if(changeSelectedProfile && profileList.Count > 0) {
				profilesManager.Selection.SelectProfile(profileList[0]);
				profilesManager.Persistence.WriteSelectedProfile(profileList[0]);
			}

			Session session = Session.DefaultSession;
			if(session != null && session.IsAccountSession) {
				// Removes ids below 1 from the caller's own list before they are sent to the
				// server.
				IDs.RemoveAll(id => { return id < 1; });
				accountManager.Profiles.DeleteAccountProfile(IDs.ToArray(), DeleteProfileDone);
			} else {
				LoadingStop();
			}
		}

		/// <summary>
		/// Both outcomes set a notice; Error then shows it and stops the overlay started by
		/// ProfileDelete.
		/// </summary>
		private void DeleteProfileDone(bool successful, APIRequest request, int profileID)
		{
			if(successful) {
				errorText = "PROFILE_DELETE_FINISH".LT();
				errorFinished = true;
			} else {
				errorText = "PROFILE_DELETE_FAIL".LT();
				errorFinished = true;
			}
		}

		/// <summary>
		/// Creates and selects a local guest profile. In an account session it also creates a
		/// server profile, and on success moves the guest's progression, name, age, character and
		/// gender to the server id, selects that id and removes the local entry. The overlay stops
		/// whatever the outcome.
		/// </summary>
		private void ProfileGuestDataServerApply()
		{
			LoadingStart();
			ProfilesManager profilesManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);

			int newProfileID = profilesManager.Listing.AddProfile();
			profilesManager.Data.SetAgeYears(newProfileID, 2017);
			profilesManager.Data.SetProfileName(newProfileID, "Guest");
			profilesManager.Data.SetCharacterIndex(newProfileID, 0);
			profilesManager.Data.SetGender(newProfileID, 1);

			ProfilesData.ProfileData newProfile = profilesManager.Data.GetProfileData(newProfileID);
			profilesManager.Persistence.WriteData(newProfileID, newProfile.ToBytes());
			profilesManager.Selection.SelectProfile(newProfileID);
			profilesManager.Persistence.WriteSelectedProfile(newProfileID);

			Session session = Session.DefaultSession;
			if(session != null && session.IsAccountSession) {

				accountManager.Profiles.CreateAccountProfile(newProfile, (bool successful, APIRequest request, int serverProfileID) => {

					if(successful) {

						if(accountManager != null && accountManager.Information.AccountInformation != null) {
							long accountID = accountManager.Information.AccountInformation.ID;
							//Move progression from local profile to server profile
							ProfileProgression serverProfileProgression =
							ProgressionManager.GetProfileProgression(accountID, serverProfileID);

							ProfileProgression guestProfileProgression =
							ProgressionManager.GetProfileProgression(accountID, newProfileID);

							// Synchronization is enabled on the server progression before it
							// receives the guest progression, and the guest progression is cleared
							// only after that copy.
							serverProfileProgression.IsSynchronizationEnabled = true;
							serverProfileProgression.ReplaceProgression(guestProfileProgression, true);
							guestProfileProgression.ClearProgression(true);
						}

						// The guest data is read here, before ClearProfileData removes it further
						// down.
						ProfilesData.ProfileData serverNewProfile = profilesManager.Data.GetProfileData(newProfileID);
						profilesManager.Listing.AddProfile(serverProfileID);
						profilesManager.Data.SetProfileName(serverProfileID, serverNewProfile.Name);
						profilesManager.Data.SetAgeYears(serverProfileID, serverNewProfile.AgeYears);
						profilesManager.Data.SetCharacterIndex(serverProfileID, serverNewProfile.CharacterIndex);
						profilesManager.Data.SetGender(serverProfileID, serverNewProfile.Gender);

						ProfilesData.ProfileData serverProfile = profilesManager.Data.GetProfileData(serverProfileID);
						profilesManager.Persistence.WriteData(serverProfileID, serverProfile.ToBytes());
						profilesManager.Selection.SelectProfile(serverProfileID);
						profilesManager.Persistence.WriteSelectedProfile(serverProfileID);

						profilesManager.Listing.RemoveProfile(newProfileID);
						profilesManager.Data.ClearProfileData(newProfileID);
						profilesManager.Persistence.EraseData(newProfileID);
					}
					LoadingStop();
				});
			}
			else
			{
				LoadingStop();
			}
		}

		/// <summary>
		/// Also triggered from Update after subscription or course reloads; the delay gives
		/// WaitFinish half a second before it fires the callback.
		/// </summary>
		public void UpdateSubscription()
		{
			updateSubscription = false;
			Invoke("WaitFinish", 0.5f);
		}

		/// <summary>
		/// Called by name through Invoke, so renaming this method breaks those calls. Clearing
		/// onFinished makes the callback run once only.
		/// </summary>
		private void WaitFinish()
		{
			if(onFinished != null) {
				onFinished();
			}
			onFinished = null;
			LoadingStop();
		}
	}
}
