/*
 * Holds the Accounts version string, its parsed Version, and a DLL version string.
 */
using System;

namespace Accounts
{
	public static class AccountsVersion
	{
		public const string VersionString = "0.16.1";
		public static readonly Version Version = new Version(VersionString);

		public const string DLLVersionString = "0.0.0";
	}
}
