using System;

namespace Utils.Loggers
{
	/// <summary>
	/// A destination for log messages.
	/// </summary>
	public interface ILogger : IDisposable
	{
		/// <summary>
		/// Logs an information message.
		/// </summary>
		void LogInfo(string text);

		/// <summary>
		/// Logs a warning message.
		/// </summary>
		void LogWarning(string text);

		/// <summary>
		/// Logs an error message.
		/// </summary>
		void LogError(string text);

		/// <summary>
		/// Logs an exception.
		/// </summary>
		void LogException(Exception exception);
	}
}
