using System;

namespace Utils.Loggers
{
	/// <summary>
	/// A logger which logs data to the console.
	/// </summary>
	public class ConsoleLogger : ILogger
	{
		/// <summary>
		/// Destroys the logger.
		/// </summary>
		public void Dispose()
		{
			// we can't dispose the console really (unless if we freed it)
			// so leave this here
		}

		/// <summary>
		/// Logs an information message.
		/// </summary>
		public void LogInfo(string text)
		{
			Console.WriteLine(text);
		}

		/// <summary>
		/// Logs a warning message.
		/// </summary>
		public void LogWarning(string text)
		{
			Console.WriteLine(text);
		}

		/// <summary>
		/// Logs an error message.
		/// </summary>
		public void LogError(string text)
		{
			Console.Error.WriteLine(text);
		}

		/// <summary>
		/// Logs an exception.
		/// </summary>
		public void LogException(Exception exception)
		{
			if(Logging.LogFullExceptions)
				Console.Error.WriteLine("Exception: {0}", exception.ToString());
			else
				Console.Error.WriteLine("Exception: {0}", exception.Message);
		}
	}
}
