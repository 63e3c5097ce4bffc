using System;

namespace BackendAPI
{
	/// <summary>
	/// Describes the session an API request function needs, for developer tools.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public sealed class RequestAttribute : Attribute
	{
		/// <summary>
		/// The request needs an authenticated session (an API key or an account).
		/// </summary>
		public bool RequiresAuth { get; set; }

		/// <summary>
		/// The request is made without a session.
		/// </summary>
		public bool DisallowsAuth { get; set; }

		/// <summary>
		/// The request needs an account session.
		/// </summary>
		public bool RequiresAccountAuth { get; set; }

		/// <summary>
		/// The request can't be made with an account session.
		/// </summary>
		public bool DisallowsAccountAuth { get; set; }

		/// <summary>
		/// Whether developer tools list the request.
		/// </summary>
		public bool IsVisibleInDeveloperTools { get; set; } = true;
	}
}
