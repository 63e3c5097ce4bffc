using System;
using CalmWeb;
using Utils;
using BackendAPI.Helpers;

namespace BackendAPI
{
	/// <summary>
	/// A class to perform authentication requests.
	/// </summary>
	public static class Authentication
	{
		// STRUCTURES
		//-------------------------

		/// <summary>
		/// Contains a refresh token to use in replacement of a password.
		/// </summary>
		[Serializable]
		public struct RefreshToken
		{
			// Fields
			//-------------------------

			private long accountId;
			private string refreshToken;
			private DateTime expire;


			// Properties
			//-------------------------

			/// <summary>
			/// The ID of the account the token is for.
			/// </summary>
			public long AccountId
			{
				get { return accountId; }
			}

			/// <summary>
			/// The refresh token value.
			/// </summary>
			public string Token
			{
				get { return refreshToken; }
			}

			/// <summary>
			/// The date and time when the token will expire.
			/// </summary>
			public DateTime Expire
			{
				get { return expire; }
			}


			// Constructors
			//-------------------------

			/// <summary>
			/// Creates a new refresh token instance.
			/// </summary>
			/// <param name="accountId">The account ID.</param>
			/// <param name="refreshToken">The token value.</param>
			/// <param name="expireDate">The expire date.</param>
			public RefreshToken(long accountId, string refreshToken, DateTime expireDate)
			{
				if (refreshToken == null)
					throw new ArgumentNullException("refreshToken");

				this.accountId = accountId;
				this.refreshToken = refreshToken;
				this.expire = expireDate;
			}
		}

		/// <summary>
		/// Contains an access token that is used for server authentication.
		/// </summary>
		[Serializable]
		public struct AccessToken
		{
			// Fields
			//-------------------------

			private string tokenType;
			private string accessToken;
			private DateTime expire;


			// Properties
			//-------------------------

			/// <summary>
			/// The type of the token.
			/// </summary>
			public string TokenType
			{
				get { return tokenType; }
			}

			/// <summary>
			/// The value of the access token.
			/// </summary>
			public string Token
			{
				get { return accessToken; }
			}

			/// <summary>
			/// The expire date of the access token, after which it is no longer valid and must be reacquired.
			/// </summary>
			public DateTime Expire
			{
				get { return expire; }
			}


			// Constructors
			//-------------------------

			private AccessToken(string tokenType, string accessToken, DateTime expire)
			{
				this.tokenType = tokenType;
				this.accessToken = accessToken;
				this.expire = expire;
			}
		}

		/// <summary>
		/// Contains information about an authenticated device.
		/// </summary>
		[Serializable]
		public struct AuthenticatedDeviceInfo
		{
			// Fields
			//-------------------------

			[SerializedProperty("id")]
			private string deviceID;
			[SerializedProperty("name")]
			private string deviceName;
			[SerializedProperty("model")]
			private string deviceModel;
			[SerializedProperty("ip")]
			private string deviceIP;
			[SerializedProperty("created")]
			private DateTime createdDate;
			[SerializedProperty("lastUsed")]
			private DateTime lastUsedDate;
			[SerializedProperty("expires")]
			private DateTime expireDate;


			// Properties
			//-------------------------

			/// <summary>
			/// The ID that identifies the device, as provided by the client.
			/// </summary>
			public string DeviceID
			{
				get { return deviceID; }
			}

			/// <summary>
			/// The name of device, as provided by the client.
			/// </summary>
			public string DeviceName
			{
				get { return deviceName; }
			}

			/// <summary>
			/// The model of the device, as provided by the client.
			/// </summary>
			public string DeviceModel
			{
				get { return deviceModel; }
			}

			/// <summary>
			/// The IP address of the device that last used the refresh token.
			/// </summary>
			public string DeviceIP
			{
				get { return deviceIP; }
			}

			/// <summary>
			/// The date when the device was created (i.e. the refresh token was created).
			/// </summary>
			public DateTime CreatedDate
			{
				get { return createdDate; }
			}

			/// <summary>
			/// The date when the device was last used (i.e. when it refreshed an access token).
			/// </summary>
			public DateTime LastUsedDate
			{
				get { return lastUsedDate; }
			}

			/// <summary>
			/// The date when the device expires (i.e. the refresh token is no longer valid).
			/// </summary>
			public DateTime ExpireDate
			{
				get { return expireDate; }
			}


			// Constructors
			//-------------------------

			private AuthenticatedDeviceInfo(string deviceID)
			{
				this.deviceID = deviceID;
				this.deviceName = null;
				this.deviceModel = null;
				this.deviceIP = null;
				this.createdDate = DateTime.MinValue;
				this.lastUsedDate = DateTime.MinValue;
				this.expireDate = DateTime.MinValue;
			}
		}


		// CONSTANTS AND ENUMS
		//-------------------------

		/// <summary>
		/// The priority to use for authentication requests.
		/// </summary>
		private const APIRequest.RequestPriority AuthenticationPriority = APIRequest.RequestPriority.Highest;

		/// <summary>
		/// The priority to use for other authentication related requests (e.g. revoking devices).
		/// </summary>
		private const APIRequest.RequestPriority AuthOtherPriority = APIRequest.RequestPriority.Normal;

		/// <summary>
		/// The maximum length of an authenticated device's name string.
		/// </summary>
		private const int MaxDeviceNameLength = 60;

		/// <summary>
		/// The maximum length of an authenticated device's model string.
		/// </summary>
		private const int MaxDeviceModelLength = 60;

		/// <summary>
		/// The type of an access token.
		/// </summary>
		public enum AccessTokenType
		{
			/// <summary>
			/// The type is not defined or recognized.
			/// </summary>
			Unknown = 0,

			/// <summary>
			/// The type is Bearer.
			/// </summary>
			Bearer
		}

		/// <summary>
		/// The length of a password hash (computed with SHA-384).
		/// </summary>
		public const int PasswordHashLength = 64;


		// STATIC PROPERTIES
		//-------------------------

		private static string APIEndpoint
		{
			get { return Configuration.APIEndpoints.AuthenticationEndpoint; }
		}


		// STATIC FUNCTIONS
		//-------------------------

		private static string GenerateKeyAuthRequestSignature(string apiKey, string apiSecret, uint date)
		{
			byte[] secret = Convert.FromBase64String(apiSecret);
			string dateStr = date.ToString("x");
			string usp = "solvovex#" + apiKey + ":!:" + dateStr + "#solvovex";
			byte[] uspBytes = System.Text.Encoding.ASCII.GetBytes(usp);

			return HexUtils.BytesToHex(HashUtils.ComputeHmacSHA256(secret, uspBytes));
		}

		/// <summary>
		/// Generates the user password hash to send when authenticating.
		/// </summary>
		/// <returns>The password hash.</returns>
		/// <param name="email">The email the user is logging in with.</param>
		/// <param name="password">The password the user is logging in with.</param>
		public static string GenerateUserPasswordHash(string email, string password)
		{
			if (email == null)
				throw new ArgumentNullException("email");
			else if (email.Length == 0)
				throw new ArgumentException("The email cannot be empty.", "email");
			else if (password == null)
				throw new ArgumentNullException("password");
			else if (password.Length == 0)
				throw new ArgumentException("The password cannot be empty.", "password");

			// The user-pass hash is a salted hash of the password and email.
			string userPassForm = "solvovex#" + email.ToLowerInvariant() + ":!:"+password+"#solvovex";
			byte[] userPassHashBytes = HashUtils.ComputeSHA384(userPassForm);

			return Convert.ToBase64String(userPassHashBytes);
		}

		/// <summary>
		/// Parses an access token type string into a recognized enum value.
		/// </summary>
		/// <returns>The access token type.</returns>
		/// <param name="tokenType">The token type string as returned by the server.</param>
		public static AccessTokenType ParseAccessTokenType(string tokenType)
		{
			if (String.Equals(tokenType, "bearer"))
				return AccessTokenType.Bearer;
			return AccessTokenType.Unknown;
		}


		// FUNCTIONS
		//-------------------------

		/// <summary>
		/// Creates a user authentication request.
		/// </summary>
		/// <returns>The user authentication request.</returns>
		/// <param name="email">The email of the user profile.</parm>
		/// <param name="password">The password of the user profile.</param>
		/// <param name="deviceID">The device ID to use to identify the device.</param>
		/// <param name="deviceName">The name of the device to provide.</param>
		/// <param name="deviceModel">The model of the device, preferably drawn from
		/// the Utils.DeviceModels class.</param>
		/// <param name="doneAction">The action to perform when the request is done, regardless of its result.</param>
		/// <param name="userData">Optional custom-user data value to include with the request.</param>
		[Request(DisallowsAuth = true, IsVisibleInDeveloperTools = false)]
		public static APIRequest<RefreshToken> Authenticate(string email, string password, string deviceID, string deviceName, string deviceModel, APIRequest.RequestDoneDelegate<RefreshToken> doneAction = null, object userData = null)
		{
			if (email == null)
				throw new ArgumentNullException("email");
			else if (email.Length == 0)
				throw new ArgumentException("The email cannot be empty.", "email");
			else if (password == null)
				throw new ArgumentNullException("password");
			else if (password.Length == 0)
				throw new ArgumentException("The password cannot be empty.", "password");
			else if (deviceID == null)
				throw new ArgumentNullException("deviceID");
			else if (deviceID.Length == 0)
				throw new ArgumentException("The device ID cannot be empty.", "deviceID");

			string userPassHash = GenerateUserPasswordHash(email, password);
			return AuthenticateWithHash(email, userPassHash, deviceID, deviceName, deviceModel, doneAction, userData);
		}

		/// <summary>
		/// Creates a user authentication request with required ADMIN rights.
		/// </summary>
		/// <returns>The user authentication request.</returns>
		/// <param name="email">The email of the user profile.</parm>
		/// <param name="password">The password of the user profile.</param>
		/// <param name="deviceID">The device ID to use to identify the device.</param>
		/// <param name="deviceName">The name of the device to provide.</param>
		/// <param name="deviceModel">The model of the device, preferably drawn from
		/// the Utils.DeviceModels class.</param>
		/// <param name="doneAction">The action to perform when the request is done, regardless of its result.</param>
		/// <param name="userData">Optional custom-user data value to include with the request.</param>
		[Request(DisallowsAuth = true, IsVisibleInDeveloperTools = false)]
		public static APIRequest<RefreshToken> Authenticate(string email, string password, string[] adminRights, string deviceID, string deviceName, string deviceModel, APIRequest.RequestDoneDelegate<RefreshToken> doneAction = null, object userData = null)
		{
			if (email == null)
				throw new ArgumentNullException("email");
			else if (email.Length == 0)
				throw new ArgumentException("The email cannot be empty.", "email");
			else if (password == null)
				throw new ArgumentNullException("password");
			else if (password.Length == 0)
				throw new ArgumentException("The password cannot be empty.", "password");
			else if (adminRights == null)
				throw new ArgumentNullException("adminRights");
			else if (deviceID == null)
				throw new ArgumentNullException("deviceID");
			else if (deviceID.Length == 0)
				throw new ArgumentException("The device ID cannot be empty.", "deviceID");

			string userPassHash = GenerateUserPasswordHash(email, password);
			return AuthenticateWithHash(email, userPassHash, adminRights, deviceID, deviceName, deviceModel, doneAction, userData);
		}

		/// <summary>
		/// Creates a user authentication request with a user-password hash instead of the real password.
		/// </summary>
		/// <returns>The user authentication request.</returns>
		/// <param name="email">The email of the user profile.</param>
		/// <param name="userPassHash">The user-password hash.</param>
		/// <param name="deviceID">The device ID to use to identify the device.</param>
		/// <param name="deviceName">The name of the device to provide.</param>
		/// <param name="deviceModel">The model of the device, preferably drawn from
		/// the Utils.DeviceModels class.</param>
		/// <param name="doneAction">The action to perform when the request is done, regardless of its result.</param>
		/// <param name="userData">Optional custom-user data value to include with the request.</param>
		[Request(DisallowsAuth = true, IsVisibleInDeveloperTools = false)]
		public static APIRequest<RefreshToken> AuthenticateWithHash(string email, string userPassHash, string deviceID, string deviceName, string deviceModel, APIRequest.RequestDoneDelegate<RefreshToken> doneAction = null, object userData = null)
		{
			if (email == null)
				throw new ArgumentNullException("email");
			else if (email.Length == 0)
				throw new ArgumentException("The email cannot be empty.", "email");
			else if (userPassHash == null)
				throw new ArgumentNullException("userPassHash");
			else if (userPassHash.Length == 0)
				throw new ArgumentException("The user-password hash cannot be empty.", "userPassHash");
			else if (deviceID == null)
				throw new ArgumentNullException("deviceID");
			else if (deviceID.Length == 0)
				throw new ArgumentException("The device ID cannot be empty.", "deviceID");

			if (String.IsNullOrEmpty(deviceName))
				deviceName = Environment.MachineName;
			if (String.IsNullOrEmpty(deviceModel))
				deviceModel = Environment.OSVersion.ToString();

			if (deviceName.Length > MaxDeviceNameLength)
				deviceName = deviceName.Substring(0, MaxDeviceNameLength);

			if (deviceModel.Length > MaxDeviceModelLength)
				deviceModel = deviceModel.Substring(0, MaxDeviceModelLength);

			var request = new APIRequest<RefreshToken>(null, doneAction, userData);
			request.Priority = (int)AuthenticationPriority;

			var reqData = new JsonObject();
			reqData.Add("msg", MsgType.AUTH_AUTHENTICATE_REQ);
			reqData.Add("user", email);
			reqData.Add("pw", userPassHash);
			reqData.Add("deviceId", deviceID);
			reqData.Add("deviceName", deviceName);
			reqData.Add("deviceModel", deviceModel);
			request.MakePostRequest<RefreshToken>(APIEndpoint, "auth/authenticate", reqData, null, (req, internalReq, response) =>
			{
				request.SetResponse(response);
				return true;
			});

			return request;
		}

		/// <summary>
		/// Creates a user authentication request with required ADMIN rights and a user-password hash instead of the real password.
		/// </summary>
		/// <returns>The user authentication request.</returns>
		/// <param name="email">The email of the user profile.</param>
		/// <param name="userPassHash">The user-password hash.</param>
		/// <param name="deviceID">The device ID to use to identify the device.</param>
		/// <param name="deviceName">The name of the device to provide.</param>
		/// <param name="deviceModel">The model of the device, preferably drawn from
		/// the Utils.DeviceModels class.</param>
		/// <param name="doneAction">The action to perform when the request is done, regardless of its result.</param>
		/// <param name="userData">Optional custom-user data value to include with the request.</param>
		[Request(DisallowsAuth = true, IsVisibleInDeveloperTools = false)]
		public static APIRequest<RefreshToken> AuthenticateWithHash(string email, string userPassHash, string[] adminRights, string deviceID, string deviceName, string deviceModel, APIRequest.RequestDoneDelegate<RefreshToken> doneAction = null, object userData = null)
		{
			if (email == null)
				throw new ArgumentNullException("email");
			else if (email.Length == 0)
				throw new ArgumentException("The email cannot be empty.", "email");
			else if (userPassHash == null)
				throw new ArgumentNullException("userPassHash");
			else if (userPassHash.Length == 0)
				throw new ArgumentException("The user-password hash cannot be empty.", "userPassHash");
			else if (adminRights == null)
				throw new ArgumentNullException("adminRights");
			else if (deviceID == null)
				throw new ArgumentNullException("deviceID");
			else if (deviceID.Length == 0)
				throw new ArgumentException("The device ID cannot be empty.", "deviceID");

			if (String.IsNullOrEmpty(deviceName))
				deviceName = Environment.MachineName;
			if (String.IsNullOrEmpty(deviceModel))
				deviceModel = Environment.OSVersion.ToString();

			if (deviceName.Length > MaxDeviceNameLength)
				deviceName = deviceName.Substring(0, MaxDeviceNameLength);

			if (deviceModel.Length > MaxDeviceModelLength)
				deviceModel = deviceModel.Substring(0, MaxDeviceModelLength);

			var request = new APIRequest<RefreshToken>(null, doneAction, userData);
			request.Priority = (int)AuthenticationPriority;

			var reqData = new JsonObject();
			reqData.Add("msg", MsgType.AUTH_AUTHENTICATE_REQ);
			reqData.Add("user", email);
			reqData.Add("pw", userPassHash);
			reqData.Add("deviceId", deviceID);
			reqData.Add("deviceName", deviceName);
			reqData.Add("deviceModel", deviceModel);
			reqData.Add("adminRights", adminRights);
			request.MakePostRequest<RefreshToken>(APIEndpoint, "auth/authenticate", reqData, null, (req, internalReq, response) =>
			{
				request.SetResponse(response);
				return true;
			});

			return request;
		}

		/// <summary>
		/// Creates an authentication request to reauthenticate an expired access token.
		/// </summary>
		/// <returns>The user authentication request.</returns>
		/// <param name="user">The user that requests to reauthenticate.</param>
		/// <param name="refreshToken">The unique refresh token for the given user.</param>
		/// <param name="deviceID">The ID of the device the request is being issued for.</param>
		/// <param name="doneAction">The action to perform when the request is done, regardless of its result.</param>
		/// <param name="userData">Optional custom-user data value to include with the request.</param>
		[Request(RequiresAuth = false, IsVisibleInDeveloperTools = false)]
		public static APIRequest<AccessToken> Reauthenticate(string user, string refreshToken, string deviceID, APIRequest.RequestDoneDelegate<AccessToken> doneAction = null, object userData = null)
		{
			if (user == null)
				throw new ArgumentNullException("user");
			else if (refreshToken == null)
				throw new ArgumentNullException("refreshToken");
			else if (deviceID == null)
				throw new ArgumentNullException("deviceID");
			else if (deviceID.Length == 0)
				throw new ArgumentException("The device ID cannot be empty.", "deviceID");

			var request = new APIRequest<AccessToken>(null, doneAction, userData);
			request.Priority = (int)AuthenticationPriority;

			var reqData = new JsonObject();
			reqData.Add("msg", MsgType.AUTH_REAUTHENTICATE_REQ);
			reqData.Add("user", user);
			reqData.Add("refreshToken", refreshToken);
			reqData.Add("deviceId", deviceID);
			request.MakePostRequest<AccessToken>(APIEndpoint, "auth/reauthenticate", reqData, null, (req, internalReq, response) =>
			{
				request.SetResponse(response);
				return true;
			});

			return request;
		}

		/// <summary>
		/// Creates a key authentication request.
		/// </summary>
		/// <returns>The user authentication request.</returns>
		/// <param name="apiKey">The API key to authenticate with.</param>
		/// <param name="apiSecret">The API secret.</param>
		/// <param name="deviceID">The device ID to use to identify the device.</param>
		/// <param name="doneAction">The action to perform when the request is done, regardless of its result.</param>
		/// <param name="userData">Optional custom-user data value to include with the request.</param>
		[Request(DisallowsAuth = true, IsVisibleInDeveloperTools = false)]
		public static APIRequest<AccessToken> AuthenticateWithKey(string apiKey, string apiSecret, string deviceID, APIRequest.RequestDoneDelegate<AccessToken> doneAction = null, object userData = null)
		{
			if (apiKey == null)
				throw new ArgumentNullException("apiKey");
			else if (apiKey.Length == 0)
				throw new ArgumentException("The API key cannot be empty.", "apiKey");
			else if (apiSecret == null)
				throw new ArgumentNullException("apiSecret");
			else if (apiSecret.Length == 0)
				throw new ArgumentException("The API secret cannot be empty.", "apiSecret");
			else if (deviceID == null)
				throw new ArgumentNullException("deviceID");
			else if (deviceID.Length == 0)
				throw new ArgumentException("The device ID cannot be empty.", "deviceID");

			// Generate the client signature.
			uint currentTime = TimeHelper.GetCurrentUnixTime();
			string sig = GenerateKeyAuthRequestSignature(apiKey, apiSecret, currentTime);

			// Prepare and send the request.
			var request = new APIRequest<AccessToken>(null, doneAction, userData);
			request.Priority = (int)AuthenticationPriority;

			var reqData = new JsonObject();
			reqData.Add("msg", MsgType.AUTH_AUTHENTICATE_KEY_REQ);
			reqData.Add("key", apiKey);
			reqData.Add("date", currentTime);
			reqData.Add("deviceId", deviceID);
			reqData.Add("signature", sig);
			request.MakePostRequest<AccessToken>(APIEndpoint, "auth/authenticatekey", reqData, null, (req, internalReq, response) =>
			{
				request.SetResponse(response);
				return true;
			});

			return request;
		}

		/// <summary>
		/// Gets a list of authenticated devices. An authenticated device keeps its refresh token
		/// valid for a certain duration and can continuously authenticate the client.
		/// </summary>
		/// <returns>The get authenticated devices request.</returns>
		/// <param name="session">The session of the account to get the list of devices for.</param>
		/// <param name="doneAction">The action to perform when the request is done, regardless of its result.</param>
		/// <param name="userData">Optional custom-user data value to include with the request.</param>
		[Request(RequiresAccountAuth = true)]
		public static APIRequest<AuthenticatedDeviceInfo[]> GetAuthenticatedDevices(Session session, APIRequest.RequestDoneDelegate<AuthenticatedDeviceInfo[]> doneAction = null, object userData = null)
		{
			if (session == null)
				throw new ArgumentNullException("session");

			var request = new APIRequest<AuthenticatedDeviceInfo[]>(session, doneAction, userData);
			if (!RequestHelper.CheckAccountSession(request))
				return request;

			request.Priority = (int)AuthOtherPriority;
			request.MakeGetRequest<JsonObject>(APIEndpoint, "auth/listdevices", null, (req, internalReq, response) =>
			{
				AuthenticatedDeviceInfo[] deviceList;
				if (response.TryGet("devices", out deviceList))
					request.SetResponse(deviceList);
				else
					request.SetInvalidResponse();

				return true;
			});

			return request;
		}

		/// <summary>
		/// Revokes an authenticated device's refresh token so it can no longer be used to
		/// authenticate against the server.
		/// </summary>
		/// <returns>The device revocation request.</returns>
		/// <param name="session">The session of the account the device to revoke belongs to.</param>
		/// <param name="deviceID">The ID of the device to revoke the token for.</param>
		/// <param name="doneAction">The action to perform when the request is done, regardless of its result.</param>
		/// <param name="userData">Optional custom-user data value to include with the request.</param>
		/// <exception cref="ArgumentNullException">If <paramref name="deviceID"/> is null.</exception>
		/// <exception cref="ArgumentException">If <paramref name="deviceID"/> is an empty string.</exception>
		[Request(RequiresAccountAuth = true)]
		public static APIRequest RevokeAuthenticatedDevice(Session session, string deviceID, APIRequest.RequestDoneDelegate doneAction = null, object userData = null)
		{
			if (session == null)
				throw new ArgumentNullException("session");
			else if (deviceID == null)
				throw new ArgumentNullException("deviceID");
			else if (deviceID.Length == 0)
				throw new ArgumentException("The device ID cannot be empty.", "deviceID");

			APIRequest request = new APIRequest(session, doneAction, userData);
			if (!RequestHelper.CheckAccountSession(request))
				return request;

			var data = new JsonObject();
			data.Add("deviceId", deviceID);
			request.Priority = (int)AuthOtherPriority;
			request.MakePostRequest<JsonObject>(APIEndpoint, "auth/revokedevice", data);

			return request;
		}

		/// <summary>
		/// Revokes all of an account's authenticated devices so that they can no longer be
		/// used to authenticate against the server.
		/// </summary>
		/// <returns>The all revoke devices request.</returns>
		/// <param name="session">The session of the account to revoke all devices of.</param>
		/// <param name="doneAction">The action to perform when the request is done, regardless of its result.</param>
		/// <param name="userData">Optional custom-user data value to include with the request.</param>
		[Request(RequiresAccountAuth = true)]
		public static APIRequest RevokeAllAuthenticatedDevices(Session session, APIRequest.RequestDoneDelegate doneAction = null, object userData = null)
		{
			if (session == null)
				throw new ArgumentNullException("session");

			APIRequest request = new APIRequest(session, doneAction, userData);
			if (!RequestHelper.CheckAccountSession(request))
				return request;
			request.Priority = (int)AuthOtherPriority;
			request.MakePostRequest<JsonObject>(APIEndpoint, "auth/revokealldevices");

			return request;
		}
	}
}
