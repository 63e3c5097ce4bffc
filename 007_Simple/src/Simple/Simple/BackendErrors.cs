namespace BackendAPI.Simple
{
	/// <summary>
	/// Describes the reason why an authentication failed.
	/// </summary>
	public enum AuthFailureReason
	{
		/// <summary>
		/// The failure reason is undetermined.
		/// This is usually accompanied with an exception passed to the delegate.
		/// </summary>
		Unknown,
		/// <summary>
		/// The provided login (email and/or password) is wrong or invalid.
		/// </summary>
		InvalidLogin,
		/// <summary>
		/// The client did not manage to establish a connection against the API server.
		/// </summary>
		FailedToConnect,
		/// <summary>
		/// The server did not respond before the client operation timed out.
		/// </summary>
		Timeout,
		/// <summary>
		/// An exception or error occured in the server while attempting to validate the login.
		/// </summary>
		ServerError,
		/// <summary>
		/// The requesting account is explicitely banned from the server.
		/// </summary>
		AccountBanned,
		/// <summary>
		/// The email of the requesting user has not been verified.
		/// </summary>
		EmailNotVerified,
		/// <summary>
		/// The maximum number of failed attempts for email/password combination has been reached,
		/// the user will have to attempt again after a certain amount of time if he is still email/password do not match.
		/// </summary>
		TooManyFailedAttempts,
	}
	/// <summary>
	/// All the error types Backend may respond with.
	/// </summary>
	internal static class BackendErrors
	{
		// Internal errors
		internal const string InternalServerError = "INTERNAL_SERVER_ERROR";
		internal const string DatabaseError = "DATABASE_ERROR";
		// Authentication-related errors
		internal const string InvalidLogin = "INVALID_LOGIN";
		internal const string EmailNotVerified = "EMAIL_NOT_VERIFIED";
		internal const string LoginTimeout = "LOGIN_TIMEOUT";
		internal const string AccountBanned = "ACCOUNT_BANNED";
		internal const string NotLoggedIn = "NOT_LOGGED_IN";
		// Other errors
		internal const string ForcedDisconnect = "FORCED_DISCONNECT";
		internal const string LoggedInOnOtherDevice = "LOGGED_IN_OTHER_DEVICE";
		internal const string NotFound = "NOT_FOUND";
	}
}
