using System;
using System.Reflection;

namespace BackendAPI.Helpers
{
	/// <summary>
	/// Helper methods for dealing with server and client platform stuff.
	/// </summary>
	internal static class PlatformHelper
	{
		#region Private Static Fields

		private static bool platformEvaluated = false;
		private static bool isRunningOnMono;
		private static Version monoVersion;

		#endregion


		#region Private Static Methods

		private static void EvaluatePlatform()
		{
			platformEvaluated = true;


			// Use reflection to determine the runtime
			Type monoType = Type.GetType("Mono.Runtime", false);

			if (monoType != null)
			{
				// Mono.Runtime.GetDisplayName, look up method and invoke it

				isRunningOnMono = true;


				MethodInfo getDispName = monoType.GetMethod(
					"GetDisplayName", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);

				if (getDispName != null)
				{
					string displayName = getDispName.Invoke(null, null) as string;
					Version possibleVersion = null;

					// Display name is an interesting string, try to find a version string
					// from the mono display name
					foreach (var split in displayName.Split(' '))
					{
						try
						{
							possibleVersion = new Version(split);
						}
						catch
						{
							continue;
						}
						break;
					}

					// Assign mono version
					monoVersion = possibleVersion;
				}
				else
				{
					// ERROR: Cannot find Mono.Runtime.GetDisplayName
					monoVersion = null;
				}
			}
			else
			{
				isRunningOnMono = false;
				monoVersion = null;
			}
		}

		#endregion


		#region Internal Static Methods

		/// <summary>
		/// Determines whether the platform is running on Mono.
		/// </summary>
		/// <returns>
		/// <c>true</c> if the platform is running on Mono; otherwise, <c>false</c>.
		/// </returns>
		internal static bool IsRunningOnMono()
		{
			if (!platformEvaluated)
				EvaluatePlatform();

			return isRunningOnMono;
		}

		/// <summary>
		/// Determines whether the platform is running on Mono, which is older than version
		/// 3.0.
		/// </summary>
		/// <returns>
		/// <c>true</c> if the platform is running on Mono, which is older than version 3.0;
		/// otherwise, <c>false</c>.
		/// </returns>
		internal static bool IsRunningOnOldMono()
		{
			if (!platformEvaluated)
				EvaluatePlatform();

			if (isRunningOnMono && monoVersion != null && monoVersion.Major == 2)
				return true;

			return false;
		}

		#endregion
	}
}
