using System;

namespace CalmWeb
{
	/// <summary>
	/// The failure of a web request before it got a response.
	/// </summary>
	public class WebException : Exception
	{
		/// <summary>
		/// Gets the kind of failure.
		/// </summary>
		public WebExceptionStatus Status { get; private set; }

		public WebException(WebExceptionStatus status, String message, Exception innerException)
			: base(message, innerException)
		{
			Status = status;
		}
	}
}
