using System;
using Utils;
using CalmWeb;
using Core = BackendAPI;

namespace BackendAPI.Simple
{
	/// <summary>
	/// Provides a simplified way to authenticate against a <see cref="BackendAPI.Core.Session"/> using
	/// a single method.
	/// </summary>
	public static class SimpleAuth
	{
		/// <summary>
		/// Specifies a function to call after an authentication is successful.
		/// </summary>
		/// <param name="session">The created session for further usage.</param>
		public delegate void AuthSuccessCallback(Session session);
		/// <summary>
		/// Specifices a function to call after an authentication has failed.
		/// </summary>
		/// <param name="reason">The reason for which the authentication fails.</param>
		public delegate void AuthFailCallback(AuthFailureReason reason);

		/// <summary>
		/// Gets the authentication failure reason for a single <see cref="APIRequest"/> request by
		/// evaluating it's error code and exception.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns>The authentication failure reason.</returns>
		private static AuthFailureReason GetAuthFailureReason(APIRequest request)
		{
			AuthFailureReason reason = AuthFailureReason.Unknown;

			// Processing an API request always attempts to setup an exception,
			// but the error has priority over it, so we check first if we have it
			if (!String.IsNullOrEmpty(request.Error))
			{
				switch (request.Error)
				{
					case BackendErrors.InvalidLogin: reason = AuthFailureReason.InvalidLogin; break;
					case BackendErrors.EmailNotVerified: reason = AuthFailureReason.EmailNotVerified; break;
					case BackendErrors.LoginTimeout: reason = AuthFailureReason.TooManyFailedAttempts; break;
					case BackendErrors.AccountBanned: reason = AuthFailureReason.AccountBanned; break;
					case BackendErrors.DatabaseError:
					case BackendErrors.InternalServerError: reason = AuthFailureReason.ServerError; break;
				}
			}
			if (reason == AuthFailureReason.Unknown && request.Exception != null)
			{
				return GetAuthFailureReason(request.Exception);
			}

			return reason;
		}
		/// <summary>
		/// Gets the authentication failure reason for a single <see cref="Exception"/> exception by
		/// evaluating it's inner exceptions and the exceptions themselves looking for a specific type.
		/// </summary>
		/// <param name="exception">The exception.</param>
		private static AuthFailureReason GetAuthFailureReason(System.Exception exception)
		{
			AuthFailureReason reason = AuthFailureReason.Unknown;

			// Web exceptions are an internal exception type for Calm, essentially it's
			// an exception which represents the low-level error of an API request
			var webException = exception as WebException;
			if (webException != null)
			{
				switch (webException.Status)
				{
					case WebExceptionStatus.Timeout:
						reason = AuthFailureReason.Timeout;
						break;
					default:
						reason = AuthFailureReason.FailedToConnect;
						break;
				}
			}
			else if (exception.InnerException != null)
			{
				return GetAuthFailureReason(exception.InnerException);
			}
			return reason;
		}

		/// <summary>
		/// Generates the password hash for a given user email and password so it can be used
		/// for authentication.
		/// </summary>
		/// <param name="email">The user email.</param>
		/// <param name="password">The user password (in plain text).</param>
		public static string GenerateUserPasswordHash(string email, string password)
		{
			if (email == null) throw new ArgumentNullException("email");
			if (email.Length == 0) throw new ArgumentException("The email cannot be empty.", "email");
			if (password == null) throw new ArgumentNullException("password");
			if (password.Length == 0) throw new ArgumentException("The password cannot be empty.", "password");
			
			return Core.Authentication.GenerateUserPasswordHash(email, password);
		}
		/// <summary>
		/// Creates an API key session.
		/// </summary>
		/// <param name="apiKey">The API key.</param>
		/// <param name="apiSecret">The API secret.</param>
		public static Session CreateAPIKeySession(string apiKey, string apiSecret)
		{
			if (apiKey == null) throw new ArgumentNullException("apiKey");
			if (apiKey.Length == 0) throw new ArgumentException("The API key cannot be empty.", "apiKey");
			if (apiSecret == null) throw new ArgumentNullException("apiSecret");
			if (apiSecret.Length == 0) throw new ArgumentException("The API secret cannot be empty.", "apiSecret");

			string deviceID = Devices.DeviceInfo.DeviceID;
			return Session.CreateSessionFromAPIKey(apiKey, apiSecret, deviceID);
		}
		/// <summary>
		/// Attempts to authenticate against a database using the email and password of an user.
		/// </summary>
		/// <remarks>
		/// Depending on the connection speed of the user the authentication process might take too long to
		/// execute and all operations will fail until it is complete. In order to reduce this effect the game
		/// should consider running this process in a different thread and keep updating the menu until the
		/// authentication process is complete.
		/// </remarks>
		/// <param name="email">The user email.</param>
		/// <param name="password">The user password (in plain text).</param>
		/// <param name="successCallback">
		///		The function which will be called if the authentication is successful.
		/// </param>
		/// <param name="failureCallback">
		///		The function which will be called if the authentication is not successful.
		/// </param>
		public static void Authenticate(string email, string password, AuthSuccessCallback successCallback, AuthFailCallback failureCallback)
		{
			if (email == null) throw new ArgumentNullException("email");
			if (password == null) throw new ArgumentNullException("password");
			if (successCallback == null) throw new ArgumentNullException("successCallback");
			if (failureCallback == null) throw new ArgumentNullException("failureCallback");

			string userPassHash = GenerateUserPasswordHash(email, password);
			AuthenticateWithHash(email, userPassHash, successCallback, failureCallback);
		}
		/// <summary>
		/// Attempts to authenticate against a database using the email and a password hash of an user.
		/// </summary>
		/// <remarks>
		/// Depending on the connection speed of the user the authentication process might take too long to
		/// execute and all operations will fail until it is complete. In order to reduce this effect the game
		/// should consider running this process in a different thread and keep updating the menu until the
		/// authentication process is complete.
		/// </remarks>
		/// <param name="email">The user email.</param>
		/// <param name="userPassHash">The user password hash.</param>
		/// <param name="successCallback">
		///		The function which will be called if the authentication is successful.
		/// </param>
		/// <param name="failureCallback">
		///		The function which will be called if the authentication is not successful.
		/// </param>
		public static void AuthenticateWithHash(string email, string userPassHash, AuthSuccessCallback successCallback, AuthFailCallback failureCallback)
		{
			if (email == null) throw new ArgumentNullException("email");
			if (userPassHash == null) throw new ArgumentNullException("userPassHash");
			if (successCallback == null) throw new ArgumentNullException("successCallback");
			if (failureCallback == null) throw new ArgumentNullException("failureCallback");

			string deviceID = Devices.DeviceInfo.DeviceID;
			string deviceName = Devices.DeviceInfo.DeviceName;
			string deviceModel = Devices.DeviceInfo.DeviceModel;
			Core.Authentication.AuthenticateWithHash(email, userPassHash, deviceID, deviceName, deviceModel, delegate(APIRequest<Core.Authentication.RefreshToken> request, object userData)
			{
				if (request.IsSuccessful)
				{
					if (request.TryGetResponse(out Core.Authentication.RefreshToken token) &&
					    token.Token != null && token.Expire > DateTime.UtcNow)
					{
						// We have a valid session
						var session = Session.CreateSessionFromRefreshToken(email, deviceID, token);
						successCallback.Invoke(session);
					}
					else
					{
						// This is not expected unless we make changes to the implementation and forgot
						// to update the client version
						failureCallback.Invoke(AuthFailureReason.ServerError);
					}
				}
				else
				{
					AuthFailureReason reason = GetAuthFailureReason(request);
					failureCallback.Invoke(reason);
				}
			}, null);
		}
	}
}
