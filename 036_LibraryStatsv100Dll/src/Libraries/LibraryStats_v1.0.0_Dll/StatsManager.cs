/*
 * Keeps an in-memory cache of ProfileStats objects keyed by account and profile, creating each one
 * the first time it is requested. The static constructor runs before first use: it resolves the
 * save folder under Unity's persistent data path, creating it if needed, then schedules a
 * recurring task that calls Synchronize on every cached profile. The account map and each
 * account's profile map are guarded by locking the dictionary itself. ClearCache drops every
 * cached account, so later requests build fresh objects.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Utils.Unity;

namespace LibraryStats
{
    public static class StatsManager
    {
        private const string PersistentFolderName = "user_stats";
        private const float SynchronizeInterval = 900f; // 15 mins

        private static readonly string persistentSavePath;
        private static Dictionary<long, AccountStats> accountStatsMap = new Dictionary<long, AccountStats>();

        static StatsManager()
        {
            // The path is resolved before the synchronizer starts, so the save folder exists
            // before any scheduled work runs.
            persistentSavePath = GetPersistentSavePath();
            StartSynchronizer();
        }

        private static string GetPersistentSavePath()
        {
            string path = Path.Combine(
                            Path.GetFullPath(UnityEngine.Application.persistentDataPath),
                            PersistentFolderName
                          );
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            return path;
        }

        private static void StartSynchronizer()
        {
            TimedTasks.Schedule(SynchronizeWithServer, recurring: true, interval: SynchronizeInterval);
        }

        private static void SynchronizeWithServer()
        {
            // The lock is held for the whole pass, so GetProfileStats and ClearCache wait until
            // every profile has synchronized.
            lock (accountStatsMap)
            {
                foreach (var kvp in accountStatsMap)
                    kvp.Value.Synchronize();
            }
        }

        internal static string GetProfileStatsSavePath(long accountID, int profileID)
        {
            // For example, account 42 and profile 3 give "profile_42_3.data".
            string filename = string.Format("profile_{0}_{1}.data", accountID, profileID);
            return Path.Combine(persistentSavePath, filename);
        }

        public static void ClearCache()
        {
            lock (accountStatsMap)
            {
                accountStatsMap.Clear();
            }
        }

        /// <summary>
        /// Gets the stats component for the specified user profile.
        /// </summary>
        public static ProfileStats GetProfileStats(long accountID, int profileID)
        {
            // Zero is accepted for both IDs; only negative values throw.
            if (accountID < 0)
                throw new ArgumentOutOfRangeException("accountID");
            if (profileID < 0)
                throw new ArgumentOutOfRangeException("profileID");

            AccountStats accountStats;
            lock (accountStatsMap)
            {
                // The lookup and the insert share one lock, so concurrent callers for the same
                // account get the same AccountStats instance.
                if (!accountStatsMap.TryGetValue(accountID, out accountStats))
                {
                    accountStats = new AccountStats(accountID);
                    accountStatsMap.Add(accountID, accountStats);
                }
            }
            // The profile lookup runs outside the account-map lock and relies on the account's own
            // profile-map lock.
            return accountStats.GetProfileStats(profileID);
        }

        private class AccountStats
        {
            private readonly long accountID;
            public long AccountID { get { return accountID; } }

            private Dictionary<int, ProfileStats> profileStatsMap = new Dictionary<int, ProfileStats>();

            public AccountStats(long accountID)
            {
                this.accountID = accountID;
            }

            public ProfileStats GetProfileStats(int profileID)
            {
                ProfileStats profileStats;
                lock (profileStatsMap)
                {
                    // As with accounts, a missing profile is created and stored under the same
                    // lock, giving one ProfileStats per profile ID.
                    if (!profileStatsMap.TryGetValue(profileID, out profileStats))
                    {
                        profileStats = new ProfileStats(accountID, profileID);
                        profileStatsMap.Add(profileID, profileStats);
                    }
                }
                return profileStats;
            }

            public void Synchronize()
            {
                lock (profileStatsMap)
                {
                    foreach (var kvp in profileStatsMap)
                        kvp.Value.Synchronize();
                }
            }
        }
    }
}
