using System;
using System.IO;

namespace Utils.Loggers
{
	/// <summary>
	/// A logger which logs data to a file.
	/// </summary>
	public class FileLogger : ILogger
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="logPath">
		/// The filepath of the log.
		/// </param>
		public FileLogger(string logPath)
		{
			if(logPath == null)
				throw new ArgumentNullException("logPath");

			logWriter = File.CreateText(logPath);
		}

		StreamWriter logWriter;
		object syncObj = new object();

		/// <summary>
		/// Destroys the logger.
		/// </summary>
		public void Dispose()
		{
			lock(syncObj)
			{
				if(logWriter != null)
				{
					logWriter.Flush();
					logWriter.Close();
					logWriter.Dispose();
				}
			}
		}

		/// <summary>
		/// Logs an information message.
		/// </summary>
		public void LogInfo(string text)
		{
			lock(syncObj)
			{
				logWriter.Write('[');
				logWriter.Write(DateTime.Now.ToString("G"));
				logWriter.Write("] [INFO] ");
				logWriter.WriteLine(text);
				logWriter.Flush();
			}
		}

		/// <summary>
		/// Logs a warning message.
		/// </summary>
		public void LogWarning(string text)
		{
			lock(syncObj)
			{
				logWriter.Write('[');
				logWriter.Write(DateTime.Now.ToString("G"));
				logWriter.Write("] [WARNING] ");
				logWriter.WriteLine(text);
				logWriter.Flush();
			}
		}

		/// <summary>
		/// Logs an error message.
		/// </summary>
		public void LogError(string text)
		{
			lock(syncObj)
			{
				logWriter.Write('[');
				logWriter.Write(DateTime.Now.ToString("G"));
				logWriter.Write("] [ERROR] ");
				logWriter.WriteLine(text);
				logWriter.Flush();
			}
		}

		/// <summary>
		/// Logs an exception.
		/// </summary>
		public void LogException(Exception exception)
		{
			lock(syncObj)
			{
				logWriter.Write('[');
				logWriter.Write(DateTime.Now.ToString("G"));
				logWriter.Write("] [EXCEPTION] ");
				if(Logging.LogFullExceptions)
					logWriter.WriteLine(exception.ToString());
				else
					logWriter.WriteLine(exception.Message);
				logWriter.Flush();
			}
		}
	}
}
