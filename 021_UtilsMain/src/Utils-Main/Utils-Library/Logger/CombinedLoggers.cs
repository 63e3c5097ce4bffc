using System;

namespace Utils.Loggers
{
	/// <summary>
	/// A logger which logs data to multiple loggers.
	/// </summary>
	public class CombinedLoggers : ILogger
	{
		public CombinedLoggers(ILogger[] loggers)
		{
			if(loggers == null)
				throw new ArgumentNullException("loggers");

			this.loggers = loggers;
		}

		ILogger[] loggers;

		/// <summary>
		/// Destroys the logger.
		/// </summary>
		public void Dispose()
		{
			if(loggers != null)
			{
				for(int i=0;i<loggers.Length;i++)
				{
					if(loggers[i] != null)
						loggers[i].Dispose();
				}

				loggers = null;
			}
		}

		/// <summary>
		/// Logs an information message.
		/// </summary>
		public void LogInfo(string text)
		{
			for(int i=0;i<loggers.Length;i++)
			{
				if(loggers[i] != null)
					loggers[i].LogInfo(text);
			}
		}

		/// <summary>
		/// Logs a warning message.
		/// </summary>
		public void LogWarning(string text)
		{
			for(int i=0;i<loggers.Length;i++)
			{
				if(loggers[i] != null)
					loggers[i].LogWarning(text);
			}
		}

		/// <summary>
		/// Logs an error message.
		/// </summary>
		public void LogError(string text)
		{
			for(int i=0;i<loggers.Length;i++)
			{
				if(loggers[i] != null)
					loggers[i].LogError(text);
			}
		}

		/// <summary>
		/// Logs an exception.
		/// </summary>
		public void LogException(Exception exception)
		{
			for(int i=0;i<loggers.Length;i++)
			{
				if(loggers[i] != null)
					loggers[i].LogException(exception);
			}
		}
	}
}
