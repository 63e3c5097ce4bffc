/*
 * Keeps an in-memory, two-level cache of ProfileFavourites objects, keyed first by account ID and
 * then by profile ID, and builds per-profile JSON file paths under a folder in Unity's persistent
 * data directory. GetProfileFavourites checks both IDs, then creates any missing cache entries on
 * demand, so repeated calls for the same pair return the same instance until ClearCache empties
 * the map. The folder is resolved and created once, in the static constructor, before any path is
 * built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Favourites
{
    public static class FavouritesManager
    {
        private class AccountFavourites
        {
            public long AccountID => accountID;
            
            private readonly long accountID;

            private Dictionary<int, ProfileFavourites>
                profileFavouritesMap = new Dictionary<int, ProfileFavourites>();

            public AccountFavourites(long accountID)
            {
                this.accountID = accountID;
            }

            public ProfileFavourites GetProfileFavourites(int profileID)
            {
                // Creates and stores the entry on first request, so later lookups for this profile
                // return the same object.
                if (!profileFavouritesMap.TryGetValue(profileID, out var favourites))
                {
                    favourites = new ProfileFavourites(accountID, profileID);
                    profileFavouritesMap.Add(profileID, favourites);
                }

                return favourites;
            }
        }

        private const string PersistentFolderName = "user_favourites";

        private static readonly string persistentSavePath;

        private static Dictionary<long, AccountFavourites>
            accountFavouritesMap = new Dictionary<long, AccountFavourites>();

        static FavouritesManager()
        {
            // Resolved once, on first use of the class, so every built path shares this folder.
            persistentSavePath = GetPersistentSavePath();
        }
        
        private static string GetPersistentSavePath()
        {
            string persistentPath = Path.Combine(Path.GetFullPath(Application.persistentDataPath), PersistentFolderName);
            if (!Directory.Exists(persistentPath))
            {
                Directory.CreateDirectory(persistentPath);
            }

            return persistentPath;
        }

        internal static string GetProfileFavouritesSavePath(long accountID, int profileID)
        {
            // For example, account 42 and profile 3 give profile_42_3.json inside the persistent
            // folder.
            string filename = $"profile_{accountID}_{profileID}.json";
            return Path.Combine(persistentSavePath, filename);
        }

        /// <summary>
        /// Use this to clear the internal cached file data. Intended to be used when an account is deleted.
        /// </summary>
        public static void ClearCache()
        {
            // Drops every cached account entry, so the next GetProfileFavourites call builds new
            // ProfileFavourites objects; this method itself neither writes nor deletes files.
            accountFavouritesMap.Clear();
        }

        /// <summary>
        /// Retrieves the favourites for a specified user profile.
        /// </summary>
        /// <param name="accountID">
        /// Account ID. Must be non-negative.
        /// </param>
        /// <param name="profileID">
        /// Profile ID. Must be non-negative.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public static ProfileFavourites GetProfileFavourites(long accountID, int profileID)
        {
            if (accountID < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(accountID));
            }
            if (profileID < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(profileID));
            }

            // An unknown account gets a new entry here, and the profile is then resolved through
            // the same create-on-miss pattern inside AccountFavourites.
            if (!accountFavouritesMap.TryGetValue(accountID, out var accountFavourites))
            {
                accountFavourites = new AccountFavourites(accountID);
                accountFavouritesMap.Add(accountID, accountFavourites);
            }
            
            return accountFavourites.GetProfileFavourites(profileID);
        }
    }
}
