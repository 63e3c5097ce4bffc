using System;

namespace Utils
{
	/// <summary>
	/// Conversions between dates and unix time (seconds since 1970-01-01 UTC).
	/// </summary>
	public static class TimeHelper
	{
		private static readonly DateTime UnixStartDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Gets the current unix time.
		/// </summary>
		public static uint GetCurrentUnixTime()
		{
			return DateToUnix(DateTime.UtcNow);
		}

		/// <summary>
		/// Converts a date to unix time; a local date is converted to UTC first, and dates before 1970 give 0.
		/// </summary>
		public static uint DateToUnix(DateTime date)
		{
			double seconds = (date.ToUniversalTime() - UnixStartDate).TotalSeconds;
			return seconds <= 0.0 ? 0u : (uint)seconds;
		}
	}
}
