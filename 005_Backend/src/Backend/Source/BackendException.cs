using System;

namespace BackendAPI
{
	/// <summary>
	/// Thrown when waiting on a request that failed, when the wait was asked to throw.
	/// </summary>
	public class BackendException : Exception
	{
		public BackendException(string message)
			: base(message)
		{
		}

		public BackendException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
