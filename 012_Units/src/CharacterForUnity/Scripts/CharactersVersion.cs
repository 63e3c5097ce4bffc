/*
 * Publishes the package version as strings and as a parsed System.Version.
 */
using System;

namespace Characters
{
	public static class CharactersVersion
	{
		public const string VersionString = "0.8.2";
		public const string DLLVersionString = "0.0.0";

		public static readonly Version Version = new(VersionString);
	}
}
