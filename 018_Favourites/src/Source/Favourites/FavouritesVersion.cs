/*
 * Holds the library's version text as constants and parses the DLL string into a System.Version.
 */
using System;

namespace Favourites
{
    public static class FavouritesVersion
    {
        public const string VersionString = "1.0.0";
        public const string DLLVersionString = "1.0.0";

        public static readonly Version Version = new Version(DLLVersionString);
    }
}
