using System;
using Utils.Loggers;

namespace Utils
{
	/// <summary>
	/// The global log, which sends every message to the configured logger.
	/// </summary>
	public static class Logging
	{
		static ILogger logger = new ConsoleLogger();
		static bool logFullExceptions;

		/// <summary>
		/// The logger that receives the messages (use CombinedLoggers for several), or null to log nothing.
		/// </summary>
		public static ILogger Logger
		{
			get
			{
				return logger;
			}
			set
			{
				logger = value;
			}
		}

		/// <summary>
		/// If exceptions are logged with their stack trace rather than only their message.
		/// </summary>
		public static bool LogFullExceptions
		{
			get
			{
				return logFullExceptions;
			}
			set
			{
				logFullExceptions = value;
			}
		}

		/// <summary>
		/// Logs an information message.
		/// </summary>
		public static void LogInfo(string text)
		{
			ILogger current = logger;
			if(current != null)
				current.LogInfo(text);
		}

		/// <summary>
		/// Logs an error message.
		/// </summary>
		public static void LogError(string text)
		{
			ILogger current = logger;
			if(current != null)
				current.LogError(text);
		}

		/// <summary>
		/// Logs a formatted error message.
		/// </summary>
		public static void LogError(string format, params object[] args)
		{
			LogError(string.Format(format, args));
		}

		/// <summary>
		/// Logs an exception.
		/// </summary>
		public static void LogException(Exception exception)
		{
			ILogger current = logger;
			if(current != null)
				current.LogException(exception);
		}
	}
}
