/*
 * Keeps the locally stored profiles of the signed-in account in step with the backend's user
 * profiles. Create, edit and delete send one request per profile through the default session,
 * report each result to the caller's callback, and raise the profiles-changed event only when a
 * request succeeds. Synchronization lists the remote profiles, erases every local one and rewrites
 * each remote profile to local storage, then picks a new selection if the old one is gone.
 * Reloading wipes local profiles and switches persistence to the "default" ID. Every backend
 * operation first checks for an account session and, without one, fails at once through the
 * callback.
 */
namespace Accounts
{
    using System;
    using System.Collections.Generic;
    using BackendAPI;
    using Profiles;

    using UnityEngine;

    public class AccountProfiles
    {
        public delegate void ProfilesChanged();

        /// <summary>
        /// Subscribers are stored on the private delegate field, so the class raises the event by
        /// invoking that field directly.
        /// </summary>
        public event ProfilesChanged OnProfilesChanged
        {
            add { onProfilesChanged += value; }
            remove { onProfilesChanged -= value; }
        }

        /// <summary>
        /// Passed to ProfilesManager.GetProfileManager each time a method needs the local profile
        /// store.
        /// </summary>
        private string persistentDataPath = string.Empty;

        /// <summary>
        /// Starts as an empty delegate that no subscriber can remove, so raising the event with no
        /// listeners never needs a null check.
        /// </summary>
        private ProfilesChanged onProfilesChanged = delegate { };

        public AccountProfiles(string persistentDataPath)
        {
            this.persistentDataPath = persistentDataPath;
        }

        public void CreateAccountProfile(ProfilesData.ProfileData profileData, ProfileOperationFinished onFinished)
        {
            var session = Session.DefaultSession;
            var finishedCallback = onFinished;

            // On failure the helper has already invoked the callback with ID 0, so returning here
            // keeps the caller from getting a second report.
            if (!VerifyAccountSession(session, onFinished))
                return;

            BackendAPI.UserProfiles.Gender gender = UserProfiles.Gender.Invalid;

            // Gender 0 maps to Male and 1 to Female; any other value stays Invalid and is sent to
            // the backend as such.
            if (profileData.Gender == 0)
                gender = UserProfiles.Gender.Male;
            else if (profileData.Gender == 1)
                gender = UserProfiles.Gender.Female;

            // The completion runs once the request finishes: failure reports ID 0, while success
            // reports the new ID taken from the response.
            BackendAPI.UserProfiles.CreateProfile(session, profileData.Name,
                profileData.AgeYears, gender,
                profileData.CharacterIndex,
                delegate (APIRequest<UserProfiles.UserProfile> request, object userData)
                {
                    var result = request.Response;

                    if (request.IsSuccessful == false)
                    {
                        Debug.LogErrorFormat("Couldn't create profiles: {0}", request.Error);
                        if (finishedCallback != null)
                            finishedCallback(false, request, 0);

                        return;
                    }

                    if (finishedCallback != null)
                        finishedCallback(true, request, result.ID);

                    onProfilesChanged();
                }, null
            );
        }

        public void DeleteAccountProfile(int[] profileIDs, ProfileOperationFinished onFinished)
        {
            var session = Session.DefaultSession;
            var finishedCallback = onFinished;

            if (!VerifyAccountSession(session, onFinished))
                return;

            // Each ID gets its own request, so the callback fires once per ID in whatever order
            // the requests complete; for example, {3, 7} yields two callbacks. An empty array
            // sends nothing and never calls back.
            for (int i = 0; i < profileIDs.Length; ++i)
            {
                // Copied into a loop-local variable so each closure reports its own ID and not a
                // value shared across iterations.
                int profileID = profileIDs[i];
                UserProfiles.DeleteProfile(session, profileID, delegate (APIRequest request, object userData)
                    {
                        if (finishedCallback != null)
                            finishedCallback(request.IsSuccessful, request, profileID);

                        // Every successful deletion raises the event, so a batch can raise it
                        // several times.
                        if (request.IsSuccessful)
                            onProfilesChanged();
                    }, null
                );
            }
        }

        public void EditAccountProfile(int profileID, ProfilesData.ProfileData profileData, ProfileOperationFinished onFinished)
        {
            var session = Session.DefaultSession;

            if (!VerifyAccountSession(session, onFinished))
                return;

            var finishedCallback = onFinished;

            BackendAPI.UserProfiles.Gender gender = UserProfiles.Gender.Invalid;

            if (profileData.Gender == 0)
                gender = UserProfiles.Gender.Male;
            else if (profileData.Gender == 1)
                gender = UserProfiles.Gender.Female;

            // Both the failure and success paths report the edited profileID, not a value from the
            // response.
            BackendAPI.UserProfiles.EditProfile(session, profileID, profileData.Name,
                profileData.AgeYears, gender,
                profileData.CharacterIndex,
                delegate (APIRequest request, object userData)
                {
                    if (request.IsSuccessful == false)
                    {
                        Debug.LogErrorFormat("Couldn't create profiles: {0}", request.Error);
                        if (finishedCallback != null)
                            finishedCallback(false, request, profileID);

                        return;
                    }

                    if (finishedCallback != null)
                        finishedCallback(true, request, profileID);

                    onProfilesChanged();
                }, null
            );
        }

        public void ReloadDefaultProfiles()
        {
            // Every listed profile is removed and its stored data erased before persistence is
            // switched.
            DeleteLocalProfiles();

            ProfilesManager profilesManager = ProfilesManager.GetProfileManager(persistentDataPath);
            // After the switch, the listing can hold IDs whose data is missing under the new
            // persistence ID; the loop below drops those entries.
            profilesManager.Persistence.SetPersistenceID("default");

            // Remove profiles that does not have data
            foreach (int id in profilesManager.Listing.Profiles)
            {
                if (profilesManager.Data.GetProfileData(id) == null)
                {
                    Debug.LogFormat("Deleting profile: {0}", id);
                    profilesManager.Listing.RemoveProfile(id);
                }
            }

            // Raised unconditionally, since this path is purely local and cannot fail through a
            // callback.
            onProfilesChanged();
        }

        public void SynchronizeAccountProfiles(OperationFinished onFinished)
        {
            var finishedCallback = onFinished;
            var session = Session.DefaultSession;

            if (!VerifyAccountSession(session, onFinished))
                return;

            // Fetched before the request so the completion closure works on this same manager.
            ProfilesManager profilesManager = ProfilesManager.GetProfileManager(persistentDataPath);

            Debug.Log("Synchronizing Profiles");

            //  List profiles
            UserProfiles.ListProfiles(session, delegate (APIRequest<UserProfiles.UserProfile[]> request, object userData)
                {
                    if (request.IsSuccessful == false)
                    {
                        Debug.LogErrorFormat("Couldn't list profiles: {0}", request.Error);
                        // A failed listing leaves the local profiles untouched; the callback gets
                        // a null request and the method name as its identifier.
                        if (finishedCallback != null)
                            finishedCallback(false, null, "SynchronizeAccountProfiles");

                        return;
                    }

                    var profilesData = request.Response;
                    // A null response counts as zero profiles, so every local profile is still
                    // erased and no selection is made.
                    int profilesQuantity = profilesData != null ? profilesData.Length : 0;

                    //Delete old profiles
                    List<int> oldProfiles = new List<int>(profilesManager.Listing.Profiles);
                    // The loop walks a copied list so removals inside it do not change the
                    // sequence being enumerated.
                    foreach (int id in oldProfiles)
                    {
						Debug.LogFormat("Deleting profile: {0}", id);
                        profilesManager.Listing.RemoveProfile(id);
                        profilesManager.Persistence.EraseData(id);
                    }
                    oldProfiles.Clear();

                    //Synchronize profiles
                    List<int> foundProfiles = new List<int>(profilesQuantity);
                    for (int i = 0; i < profilesQuantity; ++i)
                    {
                        int id = profilesData[i].ID;
                        Debug.LogFormat("Synchronizing profile: {0}", id);
                        // Writes each remote profile to storage and adds it back to the listing,
                        // rebuilding local state from the backend alone.
                        MakeProfilePersistent(profilesManager, profilesData[i]);
                        foundProfiles.Add(id);
                    }

                    //Set selected profile
                    if (!foundProfiles.Contains(profilesManager.Selection.SelectedProfile) && profilesQuantity > 0)
                    {
                        // Only runs when the old selection is not among the remote IDs and at
                        // least one profile exists. For example, if profile 5 was selected and the
                        // remote IDs are {8, 9}, profile 8 is selected and persisted.
                        int id = profilesData[0].ID;
                        profilesManager.Selection.SelectProfile(id);
                        profilesManager.Persistence.WriteSelectedProfile(id);
                    }

                    if (finishedCallback != null)
                        finishedCallback(true, null, "SynchronizeAccountProfiles");

                    onProfilesChanged();
                }, null
            );
        }

        /// <summary>
        /// Performs the same erasure as the synchronize path: unlist each ID, then erase its stored
        /// data.
        /// </summary>
        private void DeleteLocalProfiles()
        {
            ProfilesManager profilesManager = ProfilesManager.GetProfileManager(persistentDataPath);

            //Delete old profiles
            List<int> oldProfiles = new List<int>(profilesManager.Listing.Profiles);
            foreach (int id in oldProfiles)
            {
				Debug.LogFormat("Deleting profile: {0}", id);
                profilesManager.Listing.RemoveProfile(id);
                profilesManager.Persistence.EraseData(id);
            }
            oldProfiles.Clear();
        }

        /// <summary>
        /// Copies each remote field into the local data store, reads the assembled record back, and
        /// writes it as bytes before listing the ID.
        /// </summary>
        private void MakeProfilePersistent(ProfilesManager profilesManager, UserProfiles.UserProfile profile)
        {
            ProfilesData profilesData = profilesManager.Data;

            profilesData.SetProfileName(profile.ID, profile.Name);
            profilesData.SetCharacterIndex(profile.ID, profile.AvatarIndex);
            // Male maps to 0 and every other backend gender, Invalid included, maps to 1.
            int gender = (profile.Gender == UserProfiles.Gender.Male ? 0 : 1);
            profilesData.SetGender(profile.ID, gender);
            profilesData.SetAgeYears(profile.ID, profile.YearOfBirth);
            ProfilesData.ProfileData profileData = profilesData.GetProfileData(profile.ID);

            profilesManager.Persistence.WriteData(profile.ID, profileData.ToBytes());
            profilesManager.Listing.AddProfile(profile.ID);
        }

        /// <summary>
        /// The overload for profile callbacks reports failure with ID 0.
        /// </summary>
        private bool VerifyAccountSession(BackendAPI.Session session, ProfileOperationFinished onFinished)
        {
            if (session == null || session.IsAccountSession == false)
            {
                Debug.LogError("Profile operation can't be finished because there's no account session.");

                if (onFinished != null)
                    onFinished(false, null, 0);

                return false;
            }

            return true;
        }

        /// <summary>
        /// The overload for general operations reports failure with an empty string in place of an
        /// ID.
        /// </summary>
        private bool VerifyAccountSession(BackendAPI.Session session, OperationFinished onFinished)
        {
            if (session == null || session.IsAccountSession == false)
            {
                Debug.LogError("Profile operation can't be finished because there's no account session.");

                if (onFinished != null)
                    onFinished(false, null, string.Empty);

                return false;
            }

            return true;
        }
    }
}
