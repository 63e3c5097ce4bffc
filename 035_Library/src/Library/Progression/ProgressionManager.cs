using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace LibraryProgression
{
    /// <summary>
    /// Caches progression objects in two levels, account ID then profile ID, so repeated requests
    /// for the same pair return the same instance until ClearCache runs.
    /// </summary>
    public static class ProgressionManager
    {
        #region Private Statics

        private const string PersistentFolderName = "user_progression";
        private static readonly string persistentSavePath;

        //NOTE: This class isn't exposed to the public because Client code doesn't know which Account ID its tapping into.
        private class AccountProgression
        {
            private readonly long accountID;
            public long AccountID { get { return accountID; } }

            /// <summary>
            /// Entries are created on first request and kept until ClearCache discards the whole
            /// account object that owns this map.
            /// </summary>
            private Dictionary<int, ProfileProgression> profileProgressionMap = new Dictionary<int, ProfileProgression>();

            public AccountProgression(long accountID)
            {
                this.accountID = accountID;
            }

            public ProfileProgression GetProfileProgression(int profileID)
            {
                ProfileProgression map;

                if(!profileProgressionMap.TryGetValue(profileID, out map))
                {
                    // Reload runs only here, on the first request for a profile; later requests
                    // get the cached instance without reloading.
                    map = new ProfileProgression(accountID, profileID);
                    map.Reload();
                    profileProgressionMap.Add(profileID, map);
                }

                return map;
            }
        }

        #endregion

        /// <summary>
        /// Runs once before the first use of the class, so the save folder exists before any save
        /// path is built.
        /// </summary>
        static ProgressionManager()
        {
            accountProgressionMap = new Dictionary<long, AccountProgression>();
            persistentSavePath = GetPersistentSavePath();
        }

        private static string GetPersistentSavePath()
        {
            string path = Path.Combine(Path.GetFullPath(Application.persistentDataPath), PersistentFolderName);

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        internal static string GetProfileProgressionSavePath(long accountID, int profileID)
        {
            // For account 42 and profile 3 this gives "profile_42_3.json" inside the persistent
            // folder.
            string fileName = string.Format("profile_{0}_{1}.json", accountID, profileID);
            return Path.Combine(persistentSavePath, fileName);
        }

        //Clears all progression thats cached, useful when you change accounts.
        public static void ClearCache()
        {
            // Callers that still hold a ProfileProgression keep their instance; the next
            // GetProfileProgression call builds and reloads a new one.
            accountProgressionMap.Clear();
        }

        private static Dictionary<long, AccountProgression> accountProgressionMap;

        public static ProfileProgression GetProfileProgression(long accountID, int profileID)
        {
            // Zero is accepted for both IDs; only negative values are rejected, before any cache
            // entry is created.
            if (accountID < 0) { throw new ArgumentOutOfRangeException("accountID"); }
            if (profileID < 0) { throw new ArgumentOutOfRangeException("profileID"); }

            AccountProgression accountProgression;
            // A missing account gets an empty per-profile cache, which then loads the requested
            // profile.
            if(!accountProgressionMap.TryGetValue(accountID, out accountProgression))
            {
                accountProgression = new AccountProgression(accountID);
                accountProgressionMap.Add(accountID, accountProgression);
            }

            return accountProgression.GetProfileProgression(profileID);
        }
    }

    public static class LibraryProgressionVersion
    {
        public const string VersionString = "1.0.2";
        public const string DLLVersionString = "1.0.0";
        /// <summary>
        /// Parsed from VersionString during type initialization, so the two values cannot drift
        /// apart.
        /// </summary>
        public static readonly Version Version = new Version(VersionString);
    }
}
