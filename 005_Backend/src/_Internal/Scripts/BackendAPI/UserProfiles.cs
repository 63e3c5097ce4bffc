using System;

using CalmWeb;
using Utils;

namespace BackendAPI
{
    /// <summary>
    /// The class encapsulates the UserProfiles BackendAPI.
    /// </summary>
    public static class UserProfiles
    {
        #region Types

        /// <summary>
        /// A set of user genders for user profiles.
        /// </summary>
        public enum Gender
        {
            Invalid = -1,
            Undetermined = 0,
            Female = 1,
            Male = 2
        }

        /// <summary>
        /// A data structure containing generic user profile settings.
        /// </summary>
        [Serializable]
        public struct UserProfile
        {
            private int id;
            private string name;
            private int yearOfBirth;
            private Gender gender;
            [SerializedProperty("avatar")]
            private int avatarIndex;

            /// <summary>
            /// Gets the ID of the user profile.
            /// </summary>
            public int ID
            {
                get { return id; }
            }

            /// <summary>
            /// Gets the name of the user profile.
            /// </summary>
            public string Name
            {
                get { return name; }
            }

            /// <summary>
            /// Gets the year of birth of the user profile.
            /// </summary>
            public int YearOfBirth
            {
                get { return yearOfBirth; }
            }

            /// <summary>
            /// Gets the Gender of the user profile.
            /// </summary>
            public Gender Gender
            {
                get { return gender; }
            }

            /// <summary>
            /// Gets the index of the user profile's Avatar.
            /// </summary>
            public int AvatarIndex
            {
                get { return avatarIndex; }
            }

            internal UserProfile(int id, string name, int yearOfBirth, Gender gender, int avatarIndex)
            {
                this.id = id;
                this.name = name;
                this.yearOfBirth = yearOfBirth;
                this.gender = gender;
                this.avatarIndex = avatarIndex;
            }
        }

        /// <summary>
        /// A data structure containing generic user temporary progress data.
        /// </summary>
        [Serializable]
        public struct UserTmpProgress
        {
            private string tmpProgress;

            /// <summary>
            /// Gets the temporal progress field for the profile 
            /// </summary>
            public string TmpProgress
            {
                get { return tmpProgress; }
            }

            internal UserTmpProgress(string tmpProgress)
            {
                this.tmpProgress = tmpProgress;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// The priority of any action involving the UserProfiles system.
        /// </summary>
        private const int UserProfilesPriority = 90;

        /// <summary>
        /// The maximum length for a user profile name.
        /// </summary>
        private const int ProfileNameMaxLength = 60;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the API endpoint for the UserProfiles server.
        /// </summary>
        private static string APIEndpoint
        {
            get { return Configuration.APIEndpoints.RegionalEndpoint; }
        }

        #endregion

        #region Public Methods

        #region CreateProfile
        /// <summary>
        /// Performs a request to create a new user profile.
        /// </summary>
        /// 
        /// <param name="session">The session with the actions host.</param>
        /// <param name="name">The name of the profile to be created.</param>
        /// <param name="yearOfBirth">The year of birth of the profile to be created.</param>
        /// <param name="gender">The gender of the profile to be created.</param>
        /// <param name="avatarIndex">The avatar index of the profile to be created.</param>
        /// <param name="doneAction">The action that is invoked when the response is finalized.</param>
        /// <param name="userData">User data that gets stored for the request.</param>
        /// 
        /// <returns>The asynchronous request.</returns>
        [Request(RequiresAccountAuth = true)]
        public static APIRequest<UserProfile> CreateProfile(
            Session session,
            string name,
            int yearOfBirth,
            Gender gender,
            int avatarIndex,
            APIRequest.RequestDoneDelegate<UserProfile> doneAction = null,
            object userData = null)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            if (name == null)
                throw new ArgumentNullException("name");

            if (yearOfBirth < 0)
                throw new ArgumentOutOfRangeException("yearOfBirth");

            if (avatarIndex < 0)
                throw new ArgumentOutOfRangeException("avatar");

            name = name.Trim();
            if (name.Length == 0)
                throw new ArgumentException("The profile name cannot be empty.", "name");

            if (name.Length > ProfileNameMaxLength)
                name = name.Substring(0, ProfileNameMaxLength);

            APIRequest<UserProfile> request = new APIRequest<UserProfile>(session, doneAction, userData);

            if (BackendAPI.Helpers.RequestHelper.CheckAccountSession(request) == false)
                return request;

            request.Priority = UserProfiles.UserProfilesPriority;

            JsonObject reqData = new JsonObject();
            reqData.Add("msg", MsgType.PROFILE_CREATE_REQ);
            reqData.Add("name", name);
            reqData.Add("yearOfBirth", yearOfBirth);
            reqData.Add("gender", gender);
            reqData.Add("avatar", avatarIndex);

            request.MakePostRequest<JsonObject>(APIEndpoint, "userprofiles/create", reqData, null, (APIRequest req, IWebRequest internalReq, JsonObject response) =>
                {
                    int id;
                    if (response.TryGet<int>("profileId", out id))
                    {
                        UserProfile profile = new UserProfile(id, name, yearOfBirth, gender, avatarIndex);
                        request.SetResponse(profile);
                    }
                    else
                        request.SetInvalidResponse();

                    return true;
                });

            return request;
        }
        #endregion

        #region DeleteProfile
        /// <summary>
        /// Performs a request to delete an existent user profile.
        /// </summary>
        /// 
        /// <param name="session">The session with the actions host.</param>
        /// <param name="profileID">The ID of the profile to be deleted.</param>
        /// <param name="doneAction">The action that is invoked when the response is finalized.</param>
        /// <param name="userData">User data that gets stored for the request.</param>
        /// 
        /// <returns>The asynchronous request.</returns>
        [Request(RequiresAccountAuth = true)]
        public static APIRequest DeleteProfile(
            Session session,
            int profileID,
            APIRequest.RequestDoneDelegate doneAction = null,
            object userData = null)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            if (profileID < 1)
                throw new ArgumentNullException("profileID");

            APIRequest request = new APIRequest(session, doneAction, userData);

            if (BackendAPI.Helpers.RequestHelper.CheckAccountSession(request) == false)
                return request;

            request.Priority = UserProfiles.UserProfilesPriority;

            QueryData queryData = new QueryData();
            queryData.Add("msg", MsgType.PROFILE_DELETE_REQ);
            queryData.Add("id", profileID);

            request.MakeDeleteRequest<JsonObject>(APIEndpoint, "userprofiles/delete", queryData);

            return request;
        }
        #endregion

        #region ListProfiles
        /// <summary>
        /// Performs a request to obtain the user profile list.
        /// </summary>
        /// 
        /// <param name="session">The session with the actions host.</param>
        /// <param name="doneAction">The action that is invoked when the response is finalized.</param>
        /// <param name="userData">User data that gets stored for the request.</param>
        /// 
        /// <returns>The asynchronous request.</returns>
        [Request(RequiresAccountAuth = true)]
        public static APIRequest<UserProfile[]> ListProfiles(
            Session session,
            APIRequest.RequestDoneDelegate<UserProfile[]> doneAction = null,
            object userData = null)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            APIRequest<UserProfile[]> request = new APIRequest<UserProfile[]>(session, doneAction, userData);

            if (BackendAPI.Helpers.RequestHelper.CheckAccountSession(request) == false)
                return request;

            request.Priority = UserProfiles.UserProfilesPriority;

            request.MakeGetRequest<JsonObject>(APIEndpoint, "userprofiles/list", null, (APIRequest req, IWebRequest internalReq, JsonObject response) =>
                {
                    UserProfile[] profiles;
                    if (response.TryGet<UserProfile[]>("profiles", out profiles))
                        request.SetResponse(profiles);
                    else
                        request.SetInvalidResponse();

                    return true;
                });

            return request;
        }
        #endregion

        #region GetProfile
        /// <summary>
        /// Performs a request to obtain the settings of a user profile.
        /// </summary>
        /// 
        /// <param name="session">The session with the actions host.</param>
        /// <param name="profileID">The ID of the profile to obtain the settings for.</param>
        /// <param name="doneAction">The action that is invoked when the response is finalized.</param>
        /// <param name="userData">User data that gets stored for the request.</param>
        /// 
        /// <returns>The asynchronous request.</returns>
        [Request(RequiresAccountAuth = true)]
        public static APIRequest<UserProfile> GetProfile(
            Session session,
            int profileID,
            APIRequest.RequestDoneDelegate<UserProfile> doneAction = null,
            object userData = null)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            if (profileID < 1)
                throw new ArgumentNullException("profileID");

            APIRequest<UserProfile> request = new APIRequest<UserProfile>(session, doneAction, userData);

            if (BackendAPI.Helpers.RequestHelper.CheckAccountSession(request) == false)
                return request;

            request.Priority = UserProfiles.UserProfilesPriority;

            QueryData queryData = new QueryData();
            queryData.Add("msg", MsgType.PROFILE_INFO_GET_REQ);
            queryData.Add("id", profileID);

            request.MakeGetRequest<UserProfile>(APIEndpoint, "userprofiles/info", queryData, (APIRequest req, IWebRequest internalReq, UserProfile response) =>
                {
                    request.SetResponse(response);
                    return true;
                });

            return request;
        }
        #endregion

        #region EditProfile
        /// <summary>
        /// Performs a request to update the settings of an existent user profile.
        /// </summary>
        /// 
        /// <param name="session">The session with the actions host.</param>
        /// <param name="profileID">The ID of the profile to be updated.</param>
        /// <param name="name">The name of the profile to be updated.</param>
        /// <param name="yearOfBirth">The year of birth of the profile to be updated.</param>
        /// <param name="gender">The gender of the profile to be updated.</param>
        /// <param name="avatarIndex">The avatar index of the profile to be updated.</param>
        /// <param name="doneAction">The action that is invoked when the response is finalized.</param>
        /// <param name="userData">User data that gets stored for the request.</param>
        /// 
        /// <returns>The asynchronous request.</returns>
        [Request(RequiresAccountAuth = true)]
        public static APIRequest EditProfile(
            Session session,
            int profileID,
            string name,
            int yearOfBirth,
            Gender gender,
            int avatarIndex,
            APIRequest.RequestDoneDelegate doneAction = null,
            object userData = null)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            if (profileID < 1)
                throw new ArgumentNullException("profileID");

            if (name == null)
                throw new ArgumentNullException("name");

            if (yearOfBirth < 0)
                throw new ArgumentOutOfRangeException("yearOfBirth");

            if (avatarIndex < 0)
                throw new ArgumentOutOfRangeException("avatar");

            name = name.Trim();
            if (name.Length == 0)
                throw new ArgumentException("The profile name cannot be empty.", "name");

            if (name.Length > ProfileNameMaxLength)
                name = name.Substring(0, ProfileNameMaxLength);

            APIRequest request = new APIRequest(session, doneAction, userData);

            if (BackendAPI.Helpers.RequestHelper.CheckAccountSession(request) == false)
                return request;

            request.Priority = UserProfiles.UserProfilesPriority;

            JsonObject reqData = new JsonObject();
            reqData.Add("msg", MsgType.PROFILE_INFO_UPDATE_REQ);
            reqData.Add("id", profileID);
            reqData.Add("name", name);
            reqData.Add("yearOfBirth", yearOfBirth);
            reqData.Add("gender", gender);
            reqData.Add("avatar", avatarIndex);

            request.MakePostRequest<JsonObject>(APIEndpoint, "userprofiles/info", reqData);

            return request;
        }
        #endregion

        #region GetTmpProgress
        /// <summary>
        /// Performs a request to obtain the temp progress of a user profile.
        /// </summary>
        /// 
        /// <param name="session">The session with the actions host.</param>
        /// <param name="profileID">The ID of the profile to obtain the settings for.</param>
        /// <param name="doneAction">The action that is invoked when the response is finalized.</param>
        /// <param name="userData">User data that gets stored for the request.</param>
        /// 
        /// <returns>The asynchronous request.</returns>
        [Request(RequiresAccountAuth = true)]
        public static APIRequest<UserTmpProgress> GetTmpProgress(
            Session session,
            int profileID,
            APIRequest.RequestDoneDelegate<UserTmpProgress> doneAction = null,
            object userData = null)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            if (profileID < 1)
                throw new ArgumentNullException("profileID");

            APIRequest<UserTmpProgress> request = new APIRequest<UserTmpProgress>(session, doneAction, userData);

            if (BackendAPI.Helpers.RequestHelper.CheckAccountSession(request) == false)
                return request;

            request.Priority = UserProfiles.UserProfilesPriority;

            QueryData queryData = new QueryData();
            queryData.Add("msg", MsgType.PROFILE_TMP_PROGRESS_GET_REQ);
            queryData.Add("id", profileID);

            request.MakeGetRequest<UserTmpProgress>(APIEndpoint, "userprofiles/tmp_progress", queryData, (APIRequest req, IWebRequest internalReq, UserTmpProgress response) =>
                {
                    request.SetResponse(response);
                    return true;
                });

            return request;
        }
        #endregion

        #region EditTmpProgress
        /// <summary>
        /// Performs a request to update the temp progress of a user profile.
        /// </summary>
        /// 
        /// <param name="session">The session with the actions host.</param>
        /// <param name="profileID">The ID of the profile to be updated.</param>
        /// <param name="tmpProgress">The temp progress data to be updated.</param>
        /// <param name="doneAction">The action that is invoked when the response is finalized.</param>
        /// <param name="userData">User data that gets stored for the request.</param>
        /// 
        /// <returns>The asynchronous request.</returns>
        [Request(RequiresAccountAuth = true)]
        public static APIRequest EditTmpProgress(
            Session session,
            int profileID,
            string tmpProgress,
            APIRequest.RequestDoneDelegate doneAction = null,
            object userData = null)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            if (profileID < 1)
                throw new ArgumentNullException("profileID");

            if (tmpProgress == null)
                throw new ArgumentNullException("tmpProgress");

            if (tmpProgress.Length == 0)
                throw new ArgumentException("The tmpProgress cannot be empty.", "tmpProgress");

            APIRequest request = new APIRequest(session, doneAction, userData);

            if (BackendAPI.Helpers.RequestHelper.CheckAccountSession(request) == false)
                return request;

            request.Priority = UserProfiles.UserProfilesPriority;

            JsonObject reqData = new JsonObject();
            reqData.Add("msg", MsgType.PROFILE_TMP_PROGRESS_UPDATE_REQ);
            reqData.Add("profileId", profileID);
            reqData.Add("tmpProgress", tmpProgress);

            request.MakePostRequest<JsonObject>(APIEndpoint, "userprofiles/tmp_progress", reqData);

            return request;
        }
        #endregion
        #endregion
    }
}
